/*
 * Tests the keyed SQLite database wrapper through a small notes subclass: one file is written with
 * one key, reopened at a higher version, then opened with a different key. NotesDatabase records
 * each version it is asked to upgrade from, so the test can see how often and from where the
 * upgrade ran. Open builds and initializes a fresh subclass on every call. All steps share the one
 * file under the test device's data folder, so they depend on running in this order.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using BraroNix.Database;
using BraroNix.Exceptions;
using SQLite;
using Xunit;

namespace SELRANEX.Tests.BraroNix
{
    [Collection(DeviceCollection.Name)]
    public class DatabaseTests
    {
        public class Note
        {
            [PrimaryKey]
            public int Id { get; set; }
            public string Text { get; set; }
        }

        class NotesDatabase : BaseDatabase
        {
            /// <summary>
            /// The version BaseDatabase compares with the one stored in the file; opening at 2 over
            /// a file made at 1 is what triggers the upgrade.
            /// </summary>
            readonly int _version;

            public NotesDatabase(int version)
            {
                _version = version;
            }

            public List<int> UpgradedFrom { get; } = new List<int>();

            protected override int DatabaseVersion => _version;

            protected override bool UpgradeFromVersion(SQLiteConnectionWithLock sqliteConnectionWithLock, int existingVersion)
            {
                // Returning true reports the upgrade as done; the list lets the test check which
                // stored version it started from.
                UpgradedFrom.Add(existingVersion);
                return true;
            }

            protected override void CreateTables(SQLiteConnectionWithLock sqliteConnectionWithLock)
            {
                using (sqliteConnectionWithLock.Lock())
                    sqliteConnectionWithLock.CreateTable<Note>();
            }
        }

        static NotesDatabase Open(string path, string key, int version = 1, bool wipeInvalidDatabase = false)
        {
            var database = new NotesDatabase(version);
            database.Initialize(path, key, wipeInvalidDatabase);
            return database;
        }

        [Fact]
        public void A_keyed_database_is_encrypted_upgraded_in_place_and_wiped_only_when_asked()
        {
            using var device = new TestDevice();
            var path = Path.Combine(StandIn.Device.DataFolder, "notes", "notes.db");
            using (var database = Open(path, "key-1"))
                database.InsertOrReplace(new Note { Id = 1, Text = "kept" });
            // A second open with the same key and version must succeed; it is disposed at once so
            // the file is closed before its bytes are read below.
            Open(path, "key-1").Dispose();

            // A plain SQLite file starts with the 15 ASCII bytes "SQLite format 3", so a different
            // header shows the key encrypted the file.
            Assert.NotEqual("SQLite format 3", Encoding.ASCII.GetString(File.ReadAllBytes(path), 0, 15));
            using (var upgraded = Open(path, "key-1", version: 2))
            {
                // Exactly one upgrade ran, from the version 1 stored by the first open, and the
                // row written before survived it.
                Assert.Equal(new[] { 1 }, upgraded.UpgradedFrom);
                Assert.Equal("kept", upgraded.GetItem<Note>(1).Text);
            }

            Assert.Equal(ValidateResult.InvalidDatabase, Database.ValidateDatabase(path, "key-2"));
            Assert.Throws<SqlCipherDecryptionException>(() => Open(path, "key-2", version: 2));
            // Only with wipeInvalidDatabase does a wrong key give a fresh empty database instead
            // of the exception above, so the old row is gone.
            using (var wiped = Open(path, "key-2", version: 2, wipeInvalidDatabase: true))
                Assert.Null(wiped.GetItem<Note>(1));
        }
    }
}
