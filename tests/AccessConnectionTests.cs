/*
 * Tests AccessConnection on the SQLite-backed DAO classes, each test on a fresh database file
 * under a new GUID name in the temp folder. The tests pin down the life cycle of State and
 * Database through Open, Close and Dispose, and check that CreateDatabase replaces an existing
 * file. They also cover how the second ExecuteSQL argument chooses between returning 0 and
 * throwing AccessException, and check that ALTER TABLE with a FOREIGN KEY is stored as a relation
 * by reading MSysRelationships directly.
 */
using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;
using TORLATIX.Office;
using Xunit;

namespace TORLATIX.Office.Tests
{
    public class AccessConnectionTests
    {
        private static readonly string s_customers = "CREATE TABLE Customers (Id INTEGER PRIMARY KEY, Name TEXT(50))";
        private static readonly string s_orders = "CREATE TABLE Orders (Id INTEGER PRIMARY KEY, CustId INTEGER)";
        private static readonly string s_relation = "ALTER TABLE Orders ADD CONSTRAINT FK_Cust FOREIGN KEY (CustId) " +
            "REFERENCES Customers (Id) ON DELETE CASCADE";

        /// <summary>
        /// Open() without a path is expected to open the file just created, and
        /// CreatesOpensAndRunsSql checks this through Database.
        /// </summary>
        private static AccessConnection NewDatabase(out string path)
        {
            path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mdb");
            AccessConnection connection = new AccessConnection();
            Assert.True(connection.CreateDatabase(path, ""));
            connection.Open();
            return connection;
        }

        [Fact]
        public void CreatesOpensAndRunsSql()
        {
            string path;
            AccessConnection connection = NewDatabase(out path);
            Assert.Equal(1, connection.ExecuteSQL(s_customers, 0));
            Assert.Equal(1, connection.ExecuteSQL("INSERT INTO Customers (Id, Name) VALUES (1, 'Ann')", 0));
            Assert.Equal(ConnectionState.Open, connection.State);
            Assert.Equal(path, connection.Database);
            connection.Close();
            Assert.Equal(ConnectionState.Closed, connection.State);
            connection.Dispose();
            // After Dispose, the Database path reads as an empty string, not null.
            Assert.Equal("", connection.Database);
        }

        [Fact]
        public void CreateDatabaseDiscardsAnExistingOne()
        {
            string path;
            AccessConnection connection = NewDatabase(out path);
            Assert.Equal(1, connection.ExecuteSQL(s_customers, 0));
            connection.Close();
            // This passes only if the old file is gone: the stub's CreateDatabase throws when the
            // file exists, and creating Customers again would fail in the old database.
            Assert.True(connection.CreateDatabase(path, ""));
            Assert.True(connection.Open(path));
            Assert.Equal(1, connection.ExecuteSQL(s_customers, 0));
            connection.Close();
        }

        [Fact]
        public void FailuresReturnZeroOrThrowTheConfiguredMessage()
        {
            AccessConnection unopened = new AccessConnection();
            // A connection that was never opened gives 0 rather than throwing, and Open with an
            // empty path gives false, yet opening a missing file throws.
            Assert.Equal(0, unopened.ExecuteSQL(s_customers, 0));
            Assert.False(unopened.Open(""));
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mdb");
            Assert.Throws<AccessException>(() => new AccessConnection(missing).Open());

            string path;
            AccessConnection connection = NewDatabase(out path);
            connection.ExecuteSQL(s_customers, 0);
            string insert = "INSERT INTO Customers (Id, Name) VALUES (1, 'Ann')";
            Assert.Equal(1, connection.ExecuteSQL(insert, 0));
            // The repeated insert breaks the primary key; mode 0 reports this as 0, and mode 4 as
            // an exception with this text.
            Assert.Equal(0, connection.ExecuteSQL(insert, 0));
            AccessException error = Assert.Throws<AccessException>(() => connection.ExecuteSQL(insert, 4));
            Assert.Equal("Key already used", error.Message);
            connection.Close();
        }

        [Fact]
        public void ForeignKeyBecomesARelation()
        {
            string path;
            AccessConnection connection = NewDatabase(out path);
            connection.ExecuteSQL(s_customers, 0);
            connection.ExecuteSQL(s_orders, 0);
            Assert.Equal(1, connection.ExecuteSQL(s_relation, 1));
            // A leading newline and spaces must not stop the statement being recognised, and the
            // new name gives a second relation.
            Assert.Equal(1, connection.ExecuteSQL("\n " + s_relation.Replace("FK_Cust", "FK_Lead"), 1));

            Assert.Equal(0, connection.ExecuteSQL(s_relation, 1));
            Assert.Throws<AccessException>(() => connection.ExecuteSQL(s_relation, 5));
            string missingColumn = s_relation.Replace("FK_Cust", "FK_Other").Replace("(Id)", "(Nope)");
            // Customers has no Nope field, so the field lookup throws and nothing is stored.
            Assert.Equal(0, connection.ExecuteSQL(missingColumn, 1));
            Assert.Throws<AccessException>(() => connection.ExecuteSQL(missingColumn, 5));
            connection.Close();

            using (SqliteConnection db = new SqliteConnection("Data Source=" + path))
            using (SqliteCommand command = new SqliteCommand("SELECT * FROM MSysRelationships", db))
            {
                db.Open();
                using (SqliteDataReader row = command.ExecuteReader())
                {
                    Assert.True(row.Read());
                    Assert.Equal("FK_Cust", row["Name"]);
                    // The referenced table Customers is stored as TableName and the table holding
                    // the key as ForeignTable, the order DAO's CreateRelation takes.
                    Assert.Equal("Orders.CustId", row["ForeignTable"] + "." + row["ForeignField"]);
                    Assert.Equal("Customers.Id", row["TableName"] + "." + row["Field"]);
                    // 4096 is dbRelationDeleteCascade, which ON DELETE CASCADE has to set.
                    Assert.NotEqual(0L, (long)row["Attributes"] & 4096);
                    Assert.True(row.Read());
                    Assert.Equal("FK_Lead", row["Name"]);
                    // There are exactly two rows, because the failed duplicate and missing-column
                    // attempts stored none.
                    Assert.False(row.Read());
                }
            }
        }
    }
}
