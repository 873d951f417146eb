namespace BraroNix.Database
{
    /// <summary>
    /// State of a database file found by Database.ValidateDatabase.
    /// </summary>
    public enum ValidateResult
    {
        FileNotFound,
        ValidDatabase,
        DatabaseMigrated,
        InvalidDatabase,
        UnknownError
    }

    /// <summary>
    /// Marks the databases built on BaseDatabase.
    /// </summary>
    public interface IBaseDatabase
    {
    }
}
