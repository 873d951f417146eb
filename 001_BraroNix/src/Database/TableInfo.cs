namespace BraroNix.Database
{
    /// <summary>
    /// Table information. Used to check for valid decryption.
    /// </summary>
    internal class TableInfo
    {
        /// <summary>
        /// Name of the table.
        /// </summary>
        /// <remarks>The SQL query selects by name, so it is required that the name match when querying. Though it will be null after an SQL query.</remarks>
        public string Name { get; set; }
    }
}
