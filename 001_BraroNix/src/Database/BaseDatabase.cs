using BraroNix.Exceptions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BraroNix.Database
{
    /// <summary>
    /// Base database opens a connection and creates tables, and then closes that connection once initialized.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The reason a connection is only kept open while initializing is because multiple connections to the database from the same app cannot happen.
    /// Meaning once you inherent BaseDatabase and <see cref="Initialize(string, string)"/> then you will not be able to open another <see cref="SQLiteConnectionWithLock"/>.
    /// </para>
    /// <para>
    /// Instead of being able to use the Connection provided through <see cref="SQLiteConnectionWithLock"/>, the database exposes a protected <see cref="SQLiteAsyncConnection"/> that can
    /// be utilized through task methods exposed. No setter or access to the connection is done outside of internal use.
    /// </para>
    /// <para>
    /// <see cref="SQLiteAsyncConnection"/> is turned from synchronous open and synchronous method calls, and into an async connection that only supports asynchronous method calls.
    /// While you cannot use the async tasks to do synchronous access, you can use the <see cref="SQLiteConnectionWithLock"/> provided on creation of the connection.
    /// </para>
    /// </remarks>
    public abstract class BaseDatabase : IBaseDatabase, IDisposable
    {
        /// <summary>
        /// Null means closed. OpenConnection sets it, CloseConnection clears it, and every helper
        /// below reaches the database through it.
        /// </summary>
        private SQLiteAsyncConnection _asyncConnection;

        /// <summary>
        /// Database version
        /// </summary>
        /// <remarks>
        /// <strong>Important: Database version should be at least 1.</strong>
        /// Database version 0 is treated like no database version stored.
        /// </remarks>
        protected virtual int DatabaseVersion { get; private set; } = 1;

        /// <summary>
        /// Async connection to the database.
        /// </summary>
        /// <remarks>Will throw <see cref="NotInitializedException"/> if the database has not been opened.</remarks>
        protected SQLiteAsyncConnection AsyncConnection
        {
            // Every helper calls this inside its try block. An unopened database is therefore
            // logged and yields default, an empty list or false, and the exception never reaches
            // the caller.
            get => _asyncConnection ?? throw new NotInitializedException("Database connection is not open.");
            set => _asyncConnection = value;
        }

        /// <summary>
        /// Initialize the database, create any tables, and open the database.
        /// </summary>
        /// <param name="databasePath">Path to the database file.</param>
        /// <param name="encryptionKey">Encryption key for the database.</param>
        public virtual void Initialize(string databasePath, string encryptionKey) => Initialize(databasePath, encryptionKey, true);

        /// <summary>
        /// Initialize the database, create any tables, and open the database.
        /// </summary>
        /// <param name="databasePath">Path to the database file.</param>
        /// <param name="encryptionKey">Encryption key for the database.</param>
        /// <param name="wipeInvalidDatabase">Flags if existing database files should be deleted if it fails to open.</param>
        public virtual void Initialize(string databasePath, string encryptionKey, bool wipeInvalidDatabase)
        {
            // 0 is the value UpgradeIfNeeded reads when no DbVersion row exists, so it cannot also
            // be a real version.
            if (DatabaseVersion < 1)
                throw new InvalidOperationException("Database version should be at least 1 or higher!");

            // Checked before CreateConnection, because that call creates the file and may delete
            // an unreadable one. A wiped file still counts as existing here and goes through
            // UpgradeIfNeeded, which reads version 0.
            var dbExists = System.IO.File.Exists(databasePath);

            var sqliteConnectionWithLock = CreateConnection(databasePath, encryptionKey, wipeInvalidDatabase);

            // The version table has to exist before UpgradeIfNeeded queries it; for a file without
            // one, this creates it empty.
            using (sqliteConnectionWithLock.Lock())
                sqliteConnectionWithLock.CreateTable<DbVersion>();

            // Only files that were present before this call are checked for an upgrade.
            if (dbExists && !UpgradeIfNeeded(sqliteConnectionWithLock))
            {
                // The default throws. An override that returns leaves no async connection open, so
                // AsyncConnection keeps throwing.
                HandleFailedUpgrade();
                return;
            }

            // Runs after the upgrade so that upgrade steps see the schema left by the stored
            // version.
            CreateTables(sqliteConnectionWithLock);

            // A new file already has the current schema, so it is stamped with the current version.
            if (!dbExists)
                using (sqliteConnectionWithLock.Lock())
                    sqliteConnectionWithLock.InsertOrReplace(new DbVersion { Id = 1, Version = DatabaseVersion });

            // Close the connection since we are opening an async connection next
            sqliteConnectionWithLock.Close();

            // No validation happens on this path; it relies on CreateConnection above having
            // checked, migrated or wiped the file.
            OpenConnection(databasePath, encryptionKey);
        }

        /// <summary>
        /// Create a <see cref="SQLiteConnectionWithLock"/> object.
        /// </summary>
        /// <param name="databasePath">Path to the database file.</param>
        /// <param name="encryptionKey">Encryption key to use.</param>
        /// <returns>A <see cref="SQLiteConnectionWithLock"/> object.</returns>
        protected virtual SQLiteConnectionWithLock CreateConnection(string databasePath, string encryptionKey)
            => CreateConnection(databasePath, encryptionKey, true);

        /// <summary>
        /// Create a <see cref="SQLiteConnectionWithLock"/> object.
        /// </summary>
        /// <param name="databasePath">Path to the database file.</param>
        /// <param name="encryptionKey">Encryption key to use.</param>
        /// <param name="wipeInvalidDatabase">Flags if existing database files should be deleted if it fails to open.</param>
        /// <returns>A <see cref="SQLiteConnectionWithLock"/> object.</returns>
        protected virtual SQLiteConnectionWithLock CreateConnection(string databasePath, string encryptionKey, bool wipeInvalidDatabase)
            => Database.CreateConnection(databasePath, encryptionKey, wipeInvalidDatabase);

        /// <summary>
        /// Create a <see cref="SQLiteAsyncConnection"/> object.
        /// </summary>
        /// <param name="databasePath">Path to the database file.</param>
        /// <param name="encryptionKey">Encryption key to use.</param>
        /// <returns>A <see cref="SQLiteAsyncConnection"/> object.</returns>
        protected virtual SQLiteAsyncConnection CreateAsyncConnection(string databasePath, string encryptionKey)
            => Database.CreateAsyncConnection(databasePath, encryptionKey);

        /// <summary>
        /// Upgrade the database based on the current database version and the <see cref="DatabaseVersion"/>.
        /// </summary>
        /// <param name="sqliteConnectionWithLock">SQLite connection with lock.</param>
        /// <returns>True/false indicating success or failure to upgrade.</returns>
        protected virtual bool UpgradeIfNeeded(SQLiteConnectionWithLock sqliteConnectionWithLock)
        {
            // An empty DbVersion table reads as version 0, and UpgradeFromVersion then receives 0.
            int existingDbVersion;
            using (sqliteConnectionWithLock.Lock())
                existingDbVersion = sqliteConnectionWithLock.Table<DbVersion>().FirstOrDefault()?.Version ?? 0;

            // A file written for a higher version is refused instead of being used with an older
            // schema.
            if (existingDbVersion > DatabaseVersion)
                throw new InvalidOperationException("Database version found is is higher than the latest version.");

            if (existingDbVersion == DatabaseVersion)
                return true;

            // UpgradeFromVersion is called once with the stored version and must bring the schema
            // all the way to DatabaseVersion. Example: stored 2 and DatabaseVersion 4 give
            // UpgradeFromVersion(conn, 2), and the row then becomes Version 4.
            if (existingDbVersion < DatabaseVersion && !UpgradeFromVersion(sqliteConnectionWithLock, existingDbVersion))
                return false;

            // Written only after a successful upgrade, so a failed one keeps the old number and
            // runs again on the next Initialize. Id is fixed at 1 so the table holds a single row.
            using (sqliteConnectionWithLock.Lock())
                sqliteConnectionWithLock.InsertOrReplace(new DbVersion { Id = 1, Version = DatabaseVersion });

            return true;
        }

        /// <summary>
        /// Upgrade the database based on the provided version.
        /// </summary>
        /// <param name="sqliteConnectionWithLock">SQLite connection with lock.</param>
        /// <param name="existingVersion">The current database version.</param>
        /// <returns>True/false indicating success or failure to upgrade.</returns>
        protected virtual bool UpgradeFromVersion(SQLiteConnectionWithLock sqliteConnectionWithLock, int existingVersion) => true;

        /// <summary>
        /// Handle the case that an upgrade failed. By default any failed migration will result in exception.
        /// </summary>
        protected virtual void HandleFailedUpgrade() => throw new DatabaseFailedUpgradeException("Failed to upgrade the database.");

        /// <summary>
        /// Create any tables.
        /// </summary>
        /// <param name="sqliteConnectionWithLock">SQLite connection with lock.</param>
        protected virtual void CreateTables(SQLiteConnectionWithLock sqliteConnectionWithLock)
        {
            // Override this to create tables.
        }

        // The open/close/reference shortcuts should only be added when needed.
        // They are currently not enforced, so they make it easier to accidentally open or close multiple
        // connections causing undefined behavior. As long as we really don't have a use-case to use these, they aren't added.

        /// <summary>
        /// Persist and open a database connection. 
        /// </summary>
        /// <param name="databasePath">Path to the database file.</param>
        /// <param name="encryptionKey">Encryption key for the database.</param>
        public virtual void OpenConnection(string databasePath, string encryptionKey)
            => _asyncConnection = CreateAsyncConnection(databasePath, encryptionKey);

        /// <summary>
        /// Close the currently open connection.
        /// </summary>
        public virtual void CloseConnection()
        {
            // Blocks until the close finishes. Setting null makes a second call a no-op, and later
            // AsyncConnection use throws NotInitializedException.
            _asyncConnection?.CloseAsync().Wait();
            _asyncConnection = null;
        }

        /// <summary>
        /// Finds an object in the database based on the primary key of the record.
        /// </summary>
        /// <typeparam name="T">The type of objects to query and return.</typeparam>
        /// <param name="key">The primary key to search for.</param>
        /// <returns>Null, or if found, the object in the database.</returns>
        public virtual T GetItem<T>(object key) where T : new()
        {
            try
            {
                // GetConnection returns the connection behind the async wrapper. Holding its lock
                // keeps this synchronous call from interleaving with the async calls on that
                // connection.
                using (AsyncConnection.GetConnection().Lock())
                    return AsyncConnection.GetConnection().Find<T>(key);
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            // Null both when no row has the key and when the lookup failed, and callers cannot
            // tell these apart.
            return default;
        }

        /// <summary>
        /// Finds an object in the database based on the primary key of the record.
        /// </summary>
        /// <typeparam name="T">The type of objects to query and return.</typeparam>
        /// <param name="key">The primary key to search for.</param>
        /// <returns>Null, or if found, the object in the database.</returns>
        public virtual async Task<T> GetItemAsync<T>(object key) where T : new()
        {
            try
            {
                // Follows the GetItem rule: null for a missing row and for a failed lookup alike.
                return await AsyncConnection.FindAsync<T>(key);
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return default;
        }

        /// <summary>
        /// Get all records of type <typeparamref name="T"/> or if supplied all records proceeding the provided predicate.
        /// </summary>
        /// <typeparam name="T">The type of objects to query and return.</typeparam>
        /// <param name="predExpr">An optional predicate to match.</param>
        /// <returns>A list of objects from the database or an empty list.</returns>
        public virtual async Task<IList<T>> GetItemsAsync<T>(Expression<Func<T, bool>> predExpr = null) where T : new()
        {
            try
            {
                var query = AsyncConnection.Table<T>();

                // Without a predicate the whole table is returned. A predicate that sqlite-net
                // cannot turn into SQL throws and ends as an empty list.
                if (predExpr != null)
                    query = query.Where(predExpr);

                return await query.ToListAsync() ?? new List<T>();
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            // An empty list here means failure and cannot be told apart from having no matches.
            return new List<T>();
        }

        /// <summary>
        /// Get all records of type <typeparamref name="T"/> or if supplied all records proceeding the provided predicate.
        /// </summary>
        /// <typeparam name="T">The type of objects to query and return.</typeparam>
        /// <param name="predExpr">An optional predicate to match.</param>
        /// <returns>A list of objects from the database or an empty list.</returns>
        public virtual IList<T> GetItems<T>(Expression<Func<T, bool>> predExpr = null) where T : new()
        {
            try
            {
                using (AsyncConnection.GetConnection().Lock())
                {
                    var query = AsyncConnection.GetConnection().Table<T>();

                    if (predExpr != null)
                        query = query.Where(predExpr);

                    return query.ToList() ?? new List<T>();
                }
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return new List<T>();
        }

        /// <summary>
        /// Insert a record or update the record if it exists (based on primary key).
        /// </summary>
        /// <param name="item">An object with a <see cref="TableAttribute"/>.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual async Task<bool> InsertAsync(object item)
        {
            try
            {
                // Plain insert: an existing primary key is a constraint error, which is logged and
                // returns false. Use InsertOrReplaceAsync to overwrite.
                return await AsyncConnection.InsertAsync(item) > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Insert a record or update the record if it exists (based on primary key).
        /// </summary>
        /// <param name="item">An object with a <see cref="TableAttribute"/>.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual bool Insert(object item)
        {
            try
            {
                // Same plain-insert rule as InsertAsync, under the connection lock.
                using (AsyncConnection.GetConnection().Lock())
                    return AsyncConnection.GetConnection().Insert(item) > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Insert all records or update any existing records (based on primary key).
        /// </summary>
        /// <typeparam name="T">The type of objects to insert.</typeparam>
        /// <param name="items">A list of records to insert.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual async Task<bool> InsertAllAsync<T>(IList<T> items) where T : new()
        {
            try
            {
                // sqlite-net inserts the list in one transaction, so an error rolls back every
                // row. An empty list returns true because 0 equals 0.
                return await AsyncConnection.InsertAllAsync(items) == items.Count;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Insert all records or update any existing records (based on primary key).
        /// </summary>
        /// <typeparam name="T">The type of objects to insert.</typeparam>
        /// <param name="items">A list of records to insert.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual bool InsertAll<T>(IList<T> items) where T : new()
        {
            try
            {
                // Same transaction and count rule as InsertAllAsync, under the connection lock.
                using (AsyncConnection.GetConnection().Lock())
                    return AsyncConnection.GetConnection().InsertAll(items) == items.Count;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Insert a record or insert if it does not exist or replace the record if it does exist (based on primary key).
        /// </summary>
        /// <param name="item">An object with a <see cref="TableAttribute"/>.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual async Task<bool> InsertOrReplaceAsync(object item)
        {
            try
            {
                // The whole row with this key is replaced, so properties left unset on item
                // overwrite the stored values.
                return await AsyncConnection.InsertOrReplaceAsync(item) > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Insert a record or insert if it does not exist or replace the record if it does exist (based on primary key).
        /// </summary>
        /// <param name="item">An object with a <see cref="TableAttribute"/>.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual bool InsertOrReplace(object item)
        {
            try
            {
                // Same whole-row replace as InsertOrReplaceAsync, under the connection lock.
                using (AsyncConnection.GetConnection().Lock())
                    return AsyncConnection.GetConnection().InsertOrReplace(item) > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Insert all objects in the list or insert if the record does not exist or replace the record if it does exist (based on primary key).
        /// </summary>
        /// <typeparam name="T">The type of objects to insert.</typeparam>
        /// <param name="items">A list of records to insert.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual async Task<bool> InsertOrReplaceAllAsync<T>(IList<T> items) where T : new()
        {
            // Starts true, so an empty list reports success.
            var success = true;

            // Rows are written one by one with no transaction. After the first row that reports 0,
            // && skips the remaining awaits. Rows already written stay, and an exception also
            // leaves earlier rows in place.
            try
            {
                // NOTE: This is really a workaround as the InsertAll doesn't appear to support ReplaceOnConflict in the SQLite wrapper lib.
                // The better / proper way would be to tack on "OR IGNORE" or "OR REPLACE" to the generated query.
                // See https://sqlite.org/lang_insert.html On conflict clause
                foreach (var item in items)
                    success = success && await AsyncConnection.InsertOrReplaceAsync(item) > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Insert all objects in the list or insert if the record does not exist or replace the record if it does exist (based on primary key).
        /// </summary>
        /// <typeparam name="T">The type of objects to insert.</typeparam>
        /// <param name="items">A list of records to insert.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        /// <remarks>The wrapping of the call within <see cref="SQLiteConnectionWithLock.Lock"/> is what makes this different from <see cref="InsertOrReplaceAllAsync{T}(IList{T})"/></remarks>
        public virtual bool InsertOrReplaceAll<T>(IList<T> items) where T : new()
        {
            var success = true;

            try
            {
                // The lock is held for the whole loop so no other call interleaves. There is still
                // no transaction, so a failure leaves earlier rows written.
                using (AsyncConnection.GetConnection().Lock())
                {
                    // NOTE: This is really a workaround as the InsertAll doesn't appear to support ReplaceOnConflict in the SQLite wrapper lib.
                    // The better / proper way would be to tack on "OR IGNORE" or "OR REPLACE" to the generated query.
                    // See https://sqlite.org/lang_insert.html On conflict clause
                    foreach (var item in items)
                        success = success && AsyncConnection.GetConnection().InsertOrReplace(item) > 0;
                }
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Update a record.
        /// </summary>
        /// <param name="item">Object with <see cref="TableAttribute"/> and primary key set.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual async Task<bool> UpdateAsync(object item)
        {
            try
            {
                // When no row has this key, 0 rows are updated and the result is false. A type
                // without a primary key makes sqlite-net throw, which also ends as false.
                return await AsyncConnection.UpdateAsync(item) > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Update a record.
        /// </summary>
        /// <param name="item">Object with <see cref="TableAttribute"/> and primary key set.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual bool Update(object item)
        {
            try
            {
                // Same rule as UpdateAsync, under the connection lock.
                using (AsyncConnection.GetConnection().Lock())
                    return AsyncConnection.GetConnection().Update(item) > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Update all records in a list.
        /// </summary>
        /// <typeparam name="T">The type of objects to update.</typeparam>
        /// <param name="items">A list of objects with <see cref="TableAttribute"/> and primary key set.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual async Task<bool> UpdateAllAync<T>(IList<T> items) where T : new()
        {
            try
            {
                // True only when the counts match. sqlite-net runs the updates in one transaction
                // that commits unless something throws, so a missing row gives false while the
                // other rows stay updated.
                return await AsyncConnection.UpdateAllAsync(items) == items.Count;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Update all records in a list.
        /// </summary>
        /// <typeparam name="T">The type of objects to update.</typeparam>
        /// <param name="items">A list of objects with <see cref="TableAttribute"/> and primary key set.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual bool UpdateAll<T>(IList<T> items) where T : new()
        {
            try
            {
                // Same count and commit rule as UpdateAllAync, under the connection lock.
                using (AsyncConnection.GetConnection().Lock())
                    return AsyncConnection.GetConnection().UpdateAll(items) == items.Count;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Delete a record with the primary key defined through the type's <see cref="PrimaryKeyAttribute"/>.
        /// </summary>
        /// <param name="item">The object with a <see cref="PrimaryKeyAttribute"/> defined.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual async Task<bool> DeleteAsync(object item)
        {
            try
            {
                // Deleting a row that is already gone affects 0 rows and returns false.
                return await AsyncConnection.DeleteAsync(item) > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Delete a record with the primary key defined through the type's <see cref="PrimaryKeyAttribute"/>.
        /// </summary>
        /// <param name="item">The object with a <see cref="PrimaryKeyAttribute"/> defined.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual bool Delete(object item)
        {
            try
            {
                using (AsyncConnection.GetConnection().Lock())
                    return AsyncConnection.GetConnection().Delete(item) > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Delete the record with the corresponding key.
        /// </summary>
        /// <typeparam name="T">The type of record to delete.</typeparam>
        /// <param name="key">The value of the primary key to delete (from the <see cref="PrimaryKeyAttribute"/>).</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual async Task<bool> DeleteAsync<T>(object key) where T : new()
        {
            try
            {
                // Deletes by key alone, with T choosing the table. A missing key returns false.
                return await AsyncConnection.DeleteAsync<T>(key) > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Delete the record with the corresponding key.
        /// </summary>
        /// <typeparam name="T">The type of record to delete.</typeparam>
        /// <param name="key">The value of the primary key to delete (from the <see cref="PrimaryKeyAttribute"/>).</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual bool Delete<T>(object key) where T : new()
        {
            try
            {
                using (AsyncConnection.GetConnection().Lock())
                    return AsyncConnection.GetConnection().Delete<T>(key) > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Delete all records from a list.
        /// </summary>
        /// <typeparam name="T">The type of records to delete.</typeparam>
        /// <param name="items">List of items to delete.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual async Task<bool> DeleteAllAsync<T>(IList<T> items) where T : new()
        {
            var success = true;
            try
            {
                // Deletes only the listed rows, one at a time, unlike ClearTableAsync. The first
                // miss stops further deletes through &&, and earlier deletes stay.
                foreach (var item in items)
                    success = success && await AsyncConnection.DeleteAsync(item) > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Delete all records from a list.
        /// </summary>
        /// <typeparam name="T">The type of records to delete.</typeparam>
        /// <param name="items">List of items to delete.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual bool DeleteAll<T>(IList<T> items) where T : new()
        {
            var success = true;

            try
            {
                // The lock is held for the whole loop. The same stop-on-first-miss rule applies,
                // and there is no transaction.
                using (AsyncConnection.GetConnection().Lock())
                {
                    foreach (var item in items)
                        success = success && AsyncConnection.GetConnection().Delete(item) > 0;
                }
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Clear all records from a table.
        /// </summary>
        /// <typeparam name="T">The type of table.</typeparam>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual async Task<bool> ClearTableAsync<T>() where T : new()
        {
            try
            {
                // Clearing a table that is already empty deletes 0 rows and returns false.
                return await AsyncConnection.DeleteAllAsync<T>() > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Clear all records from a table.
        /// </summary>
        /// <typeparam name="T">The type of table.</typeparam>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public bool ClearTable<T>() where T : new()
        {
            try
            {
                // Not virtual, unlike the other helpers. Same rule as ClearTableAsync: an empty
                // table returns false.
                using (AsyncConnection.GetConnection().Lock())
                    return AsyncConnection.GetConnection().DeleteAll<T>() > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Execute a query against the database. 
        /// </summary>
        /// <remarks>
        ///  Parameters can be supplied in the query by using a '?' character where that parameter should go. The number of supplied parameters and number of '?' in the query must match.
        ///  It is important not to include any user input or other data that you don't directly control through the query as this could allow for a SQL injection style attack. Always provide supplied data through the parameters.
        /// </remarks>
        /// <exception cref="ArgumentNullException">Thrown if query is null.</exception>
        /// <typeparam name="T">The type of objects to query and return.</typeparam>
        /// <param name="query">The full SQL query.</param>
        /// <param name="parameters">Any parameters to pass along to the SQL query.</param>
        /// <returns>List of results from the query or an empty list if there are no results.</returns>
        public virtual async Task<IList<T>> QueryAsync<T>(string query, object[] parameters) where T : new()
        {
            try
            {
                // Parameters bind to each '?' in order. Any exception is caught here, including
                // one for a null query, so callers get an empty list.
                return await AsyncConnection.QueryAsync<T>(query, parameters) ?? new List<T>();
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return new List<T>();
        }

        /// <summary>
        /// Execute a query against the database. 
        /// </summary>
        /// <remarks>
        ///  Parameters can be supplied in the query by using a '?' character where that parameter should go. The number of supplied parameters and number of '?' in the query must match.
        ///  It is important not to include any user input or other data that you don't directly control through the query as this could allow for a SQL injection style attack. Always provide supplied data through the parameters.
        /// </remarks>
        /// <exception cref="ArgumentNullException">Thrown if query is null.</exception>
        /// <typeparam name="T">The type of objects to query and return.</typeparam>
        /// <param name="query">The full SQL query.</param>
        /// <param name="parameters">Any parameters to pass along to the SQL query.</param>
        /// <returns>List of results from the query or an empty list if there are no results.</returns>
        public virtual IList<T> Query<T>(string query, object[] parameters) where T : new()
        {
            try
            {
                // Same binding and empty-list rule as QueryAsync, under the connection lock.
                using (AsyncConnection.GetConnection().Lock())
                    return AsyncConnection.GetConnection().Query<T>(query, parameters) ?? new List<T>();
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return new List<T>();
        }

        /// <summary>
        /// Execute an operation on the database.
        /// </summary>
        /// <remarks>
        ///  Parameters can be supplied in the query by using a '?' character where that parameter should go. The number of supplied parameters and number of '?' in the query must match.
        ///  It is important not to include any user input or other data that you don't directly control through the query as this could allow for a SQL injection style attack. Always provide supplied data through the parameters.
        /// </remarks>
        /// <exception cref="ArgumentNullException">Thrown if query is null.</exception>
        /// <param name="query">The full SQL query.</param>
        /// <param name="parameters">Any parameters to pass along to the SQL query.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual async Task<bool> ExecuteAsync(string query, object[] parameters)
        {
            try
            {
                // True only when rows changed. An UPDATE or DELETE that matches nothing ran
                // without error but returns false.
                return await AsyncConnection.ExecuteAsync(query, parameters) > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Execute an operation on the database.
        /// </summary>
        /// <remarks>
        ///  Parameters can be supplied in the query by using a '?' character where that parameter should go. The number of supplied parameters and number of '?' in the query must match.
        ///  It is important not to include any user input or other data that you don't directly control through the query as this could allow for a SQL injection style attack. Always provide supplied data through the parameters.
        /// </remarks>
        /// <exception cref="ArgumentNullException">Thrown if query is null.</exception>
        /// <param name="query">The full SQL query.</param>
        /// <param name="parameters">Any parameters to pass along to the SQL query.</param>
        /// <returns>True/false indicating success or failure to perform the action.</returns>
        public virtual bool Execute(string query, object[] parameters)
        {
            try
            {
                using (AsyncConnection.GetConnection().Lock())
                    return AsyncConnection.GetConnection().Execute(query, parameters) > 0;
            }
            catch (Exception ex)
            {
                HandleSQLException(ex);
            }

            return false;
        }

        /// <summary>
        /// Handle an exception associated with an SQL error.
        /// </summary>
        /// <param name="exception">The exception that was thrown.</param>
        protected virtual void HandleSQLException(Exception exception)
        {
            // InvalidOperationException is the only exception we session for non-exceptional situations:
            // NotInstanceOf may throw if doing a query for a table you do not have or not using ToList() but returning TableQuery. This is not an exceptional situation.
            // 
            // NOTE: We would want to handle this different at the invalidoperationexception if we wanted to purposely return a TableQuery that maps to a table we didn't have.
            // But we can't know if we're accessing a valid table before performing an operation that will throw an exception that needs to be caught, so we catch it silently and move on,
            // even though that may indicate a log bug / the library logging the exception because it failed opening a type.
            if (exception?.GetType() == typeof(InvalidOperationException))
                return;

            // Nothing is rethrown, so every helper turns errors into default, false or an empty
            // list. The check above compares exact types, so subclasses of
            // InvalidOperationException are still logged.
            Logging.Logging.Log(Logging.LogLevel.Error, "SQL Exception occurred: " + exception?.Message);
        }

        /// <summary>
        /// <inheritdoc cref="IDisposable.Dispose"/>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The connection is already closed, so the finalizer does not need to run.
            GC.SuppressFinalize(this);
        }

        private bool disposed;
        /// <summary>
        /// <inheritdoc cref="IDisposable.Dispose"/>
        /// </summary>
        /// <param name="disposing">True/false indicating whether to clean up managed objects.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls no-ops.
            if (disposed) return;

            // Runs for both disposing values, so the finalizer path also closes the connection.
            CloseConnection();

            disposed = true;
        }

        /// <summary>
        /// <inheritdoc cref="IDisposable.Dispose"/>
        /// </summary>
        ~BaseDatabase() => Dispose(false);
    }
}
