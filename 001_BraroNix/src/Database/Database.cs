using BraroNix.Configuration;
using BraroNix.Exceptions;
using BraroNix.Logging;
using SQLite;
using System;

namespace BraroNix.Database
{
    /// <summary>
    /// Provides helpers for creating SQLite connections.
    /// </summary>
    public static class Database
    {
        /// <summary>
        /// Create a <see cref="SQLiteConnectionWithLock"/> object.
        /// </summary>
        /// <param name="databasePath">Path to the database file.</param>
        /// <param name="encryptionKey">Encryption key to use.</param>
        /// <param name="wipeInvalidDatabase">Flags if existing database files should be deleted if it fails to open.</param>
        /// <returns>A <see cref="SQLiteConnectionWithLock"/> object.</returns>
        public static SQLiteConnectionWithLock CreateConnection(string databasePath, string encryptionKey, bool wipeInvalidDatabase, bool storeDateTimeAsTicks = false)
        {
            // Create directory if needed.
            var dbDirectory = System.IO.Path.GetDirectoryName(databasePath);
            // SQLite does not create missing parent directories, so the folder has to exist before
            // the file is opened.
            if (!System.IO.Directory.Exists(dbDirectory))
                System.IO.Directory.CreateDirectory(dbDirectory);

            // Validation opens and closes its own connection first, and it may migrate the file in
            // place.
            var validateResult = ValidateDatabase(databasePath, encryptionKey, storeDateTimeAsTicks);
            // FileNotFound, ValidDatabase and DatabaseMigrated fall through; only unreadable files
            // reach the wipe-or-throw branch.
            if (validateResult == ValidateResult.InvalidDatabase || validateResult == ValidateResult.UnknownError)
            {
                if (!wipeInvalidDatabase)
                    throw new SqlCipherDecryptionException("Failed opening the database, the encryption key may be invalid or it may be corrupted.");

                // Deleting the file lets the connection below create a fresh, empty database with
                // the given key, and all old data is lost.
                System.IO.File.Delete(databasePath);
            }

            var sqliteConnectionString = new SQLiteConnectionString(databasePath, storeDateTimeAsTicks, encryptionKey);
            return new SQLiteConnectionWithLock(sqliteConnectionString);
        }

        /// <summary>
        /// Create a <see cref="SQLiteAsyncConnection"/> object.
        /// </summary>
        /// <param name="databasePath">Path to the database file.</param>
        /// <param name="encryptionKey">Encryption key to use.</param>
        /// <returns>A <see cref="SQLiteAsyncConnection"/> object.</returns>
        public static SQLiteAsyncConnection CreateAsyncConnection(string databasePath, string encryptionKey, bool storeDateTimeAsTicks = false)
        {
            var sqliteConnectionString = new SQLiteConnectionString(databasePath, storeDateTimeAsTicks, encryptionKey);
            return new SQLiteAsyncConnection(sqliteConnectionString);
        }

        /// <summary>
        /// Validate a database.
        /// </summary>
        /// <remarks>
        /// Checks to see if the database is using the legacy encryption and attempts to migrate if needed.
        /// </remarks>
        /// <param name="databasePath">Path to the database file.</param>
        /// <param name="encryptionKey">Encryption key to use.</param>
        /// <param name="storeDateTimeAsTicks"></param>
        /// <returns>A ValidateResult indicating the state of the database.</returns>
        public static ValidateResult ValidateDatabase(string databasePath, string encryptionKey, bool storeDateTimeAsTicks = false)
        {
            // A missing file is reported instead of opened, since opening would create it.
            if (!System.IO.File.Exists(databasePath))
                return ValidateResult.FileNotFound;
            
            var result = ValidateResult.ValidDatabase;
            var sqliteConnectionString = new SQLiteConnectionString(databasePath, storeDateTimeAsTicks, encryptionKey);
            var sqliteConnectionWithLock = new SQLiteConnectionWithLock(sqliteConnectionString);
            try
            {
                // Just to be 100% we are able to decrypt
                sqliteConnectionWithLock.Query<TableInfo>("SELECT name FROM sqlite_master");
            }
            catch (Exception ex) when (ex?.Message?.Contains("not a database") == true)
            {
                // Only a "not a database" error leads to a migration attempt; any other failure
                // goes to the general catch as UnknownError.
                Logging.Logging.InternalLog(LogLevel.Warning, "Failed opening database, attempting to migrate");
                try
                {
                    sqliteConnectionWithLock.Close();
                    sqliteConnectionWithLock = new SQLiteConnectionWithLock(sqliteConnectionString);

                    // Single quotes are doubled so the key stays inside the SQL literal: a'b
                    // becomes 'a''b'.
                    sqliteConnectionWithLock.ExecuteScalar<int>($"PRAGMA key = '{encryptionKey?.Replace("'", "''")}'");

                    // cipher_migrate reports 0 when the file was upgraded; any other value leaves
                    // the result as InvalidDatabase.
                    var migrateRes = sqliteConnectionWithLock.ExecuteScalar<int>("PRAGMA cipher_migrate");

                    // Reading the schema again proves the migrated file now decrypts; a failure
                    // here falls to the catch below.
                    sqliteConnectionWithLock.Query<TableInfo>("SELECT name FROM sqlite_master");

                    result = migrateRes == 0 ? ValidateResult.DatabaseMigrated : ValidateResult.InvalidDatabase;
                }
                catch
                {
                    Logging.Logging.InternalLog(LogLevel.Warning, "Migrating database did not solve issue, invalid database");
                    result = ex?.Message?.Contains("not a database") == true ? ValidateResult.InvalidDatabase : ValidateResult.UnknownError;
                }
            }
            catch (Exception)
            {
                Logging.Logging.InternalLog(LogLevel.Warning, "Failed opening database");
                result = ValidateResult.UnknownError;
            }

            // Closed on every path so this check never leaves a second connection open next to the
            // one the caller creates.
            sqliteConnectionWithLock.Close();
            return result;
        }

        /// <summary>
        /// Loads the native SQLite provider, then sets the cipher license on a throwaway encrypted
        /// database that is deleted afterwards.
        /// </summary>
        internal static void InitializeSqlCipher()
        {
            PlatformInitialize();

            // A fresh GUID name keeps the throwaway file from colliding with any real database.
            var tempDbName = $"{Guid.NewGuid()}.db";
            var tempDbPath = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, tempDbName);
            // delete the file in case it already exists
            if (System.IO.File.Exists(tempDbName))
                System.IO.File.Delete(tempDbPath);

            var sqliteConnectionString = new SQLiteConnectionString(tempDbPath, true, Guid.NewGuid().ToString());
            var sqliteConnectionWithLock = new SQLiteConnectionWithLock(sqliteConnectionString);

            using (sqliteConnectionWithLock.Lock())
                sqliteConnectionWithLock.ExecuteScalar<int>($"PRAGMA cipher_license = '{Configuration.Configuration.SQLCipherLicenseKey}';");

            sqliteConnectionWithLock.Close();
            System.IO.File.Delete(tempDbPath);
        }
        /// <summary>
        /// Batteries_V2.Init selects the native SQLite provider and has to run before any
        /// connection is created. sqlite-net's own static setup picks the plain provider, so it runs
        /// first and the cipher provider is selected after it.
        /// </summary>
        private static void PlatformInitialize()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(SQLiteConnection).TypeHandle);
            SQLitePCL.Batteries_V2.Init();
        }

    }

}
