/*
 * Row type for a SQLite key-value table, with Id as the primary key and Value as the stored
 * string.
 */
using SQLite;

namespace BraroNix.Internal
{
    internal class DbSecureValueStorage
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Value { get; set; }
    }
}
