using SQLite;

namespace BraroNix.Database
{
    /// <summary>
    /// Table for storing the database version. Always stored and retrieved by ID = 1. 
    /// </summary>
    public class DbVersion
    {
        /// <summary>
        /// Primary key for the DbVersion record. Should always be 1.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Database version.
        /// </summary>
        public int Version { get; set; }
    }
}
