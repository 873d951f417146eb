/*
 * Extends BaseDatabase's table setup with the DbSecureValueStorage table, which is created under
 * the connection's lock after the base tables.
 */
using BraroNix.Database;
using BraroNix.Logging;
using SQLite;

namespace BraroNix.Internal
{
    internal class InternalDatabase : BaseDatabase
    {
        protected override void CreateTables(SQLiteConnectionWithLock sqliteConnectionWithLock)
        {
            base.CreateTables(sqliteConnectionWithLock);
            using (sqliteConnectionWithLock.Lock())
            {
                sqliteConnectionWithLock.CreateTable<DbSecureValueStorage>();
            }
        }
    }
}
