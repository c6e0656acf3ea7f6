/*
 * Runs the database layers against real drivers: UniversalDatabaseLayer picking a driver from a
 * file extension, a Provider= prefix or a DSN, the MySQL layer's reads, writes and table
 * descriptions, the MigrationDatabase tracking store in an SQL Server Compact file, and
 * MigrationDbProfile opening connections per provider. Each test that creates a table gives it a
 * random suffix and drops it in a finally block, so runs neither collide nor leave tables behind.
 * Server names and credentials come from Settings.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Belveza.ECM.Migration.Common;
using CYMEVEL.Migration.Common;
using MySql.Data.MySqlClient;
using Xunit;

namespace CYMEVEL.Migration.Common.Tests
{
    /// <summary>J8 legacy tracking database, J9 database layers and J10 profile connections.</summary>
    public class DatabaseLayerTests
    {
        /// <summary>
        /// The "Provider=MySqlDatabase;" prefix selects the MySQL layer, and Schema is what
        /// GetTableName later puts before a table name.
        /// </summary>
        private static DBConnectionInfo MySqlInfo()
        {
            return new DBConnectionInfo
            {
                ConnectionString = "Provider=MySqlDatabase;" + Settings.MySqlServer + ";Database=" + Settings.MySqlDatabase,
                UserName = Settings.MySqlUser,
                Password = Settings.MySqlPassword,
                Schema = Settings.MySqlDatabase
            };
        }

        [Fact]
        public void UniversalLayerChoosesTheDriverAndRefusesUnknownOnes()
        {
            // The driver is chosen from the file extension without regard to its case, and each
            // driver reports its own large-text column type.
            Assert.Equal("memo", new UniversalDatabaseLayer(new DBConnectionInfo { FileName = "old.MDB" }).FieldTypeInfo.TextBlobType);
            Assert.Equal("nvarchar(max)", new UniversalDatabaseLayer(new DBConnectionInfo { FileName = "tracking.sdf" }).FieldTypeInfo.TextBlobType);
            // An unknown Provider= value throws ArgumentException naming it; a DBConnectionInfo
            // with neither connection string nor file name also throws.
            Assert.Equal("Invalid provider NoSuchDatabase", Assert.Throws<ArgumentException>(() => new UniversalDatabaseLayer(new DBConnectionInfo { ConnectionString = "Provider=NoSuchDatabase;x=y" })).Message);
            Assert.Equal("No connection string / file provided", Assert.ThrowsAny<Exception>(() => new UniversalDatabaseLayer(new DBConnectionInfo { FileName = null })).Message);

            // Eight hex digits of a new Guid make the table name unique per run.
            string table = "odbc_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (UniversalDatabaseLayer odbc = new UniversalDatabaseLayer(new DBConnectionInfo { ConnectionString = "DSN=" + Settings.OdbcDsn, UserName = Settings.MySqlUser, Password = Settings.MySqlPassword }))
            {
                Assert.IsType<OdbcConnection>(odbc.Connection);
                odbc.Execute("CREATE TABLE " + table + " (id INT PRIMARY KEY, name VARCHAR(20))");
                try
                {
                    Assert.Equal(1, odbc.Execute("INSERT INTO " + table + " VALUES (1, 'odbc')"));
                    // Table and field checks ignore case, so the upper-case table name and NAME
                    // still match.
                    Assert.True(odbc.ContainsTable(table.ToUpper()));
                    Assert.True(odbc.ContainsField(table, "NAME"));
                    IDbCommand cmd = null;
                    // GetDataReader hands back the command it built through cmd.
                    using (IDataReader reader = odbc.GetDataReader("SELECT name FROM " + table, ref cmd))
                    {
                        Assert.True(reader.Read());
                        Assert.Equal("odbc", reader.GetString(0));
                    }
                }
                finally
                {
                    odbc.Execute("DROP TABLE " + table);
                }
            }
        }

        [Fact]
        public void MySqlLayerReadsWritesAndDescribesTables()
        {
            string table = "Docs_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (UniversalDatabaseLayer db = new UniversalDatabaseLayer(MySqlInfo()))
            {
                db.Open();
                db.Execute("CREATE TABLE " + db.EscapeTableName(table) + " (id INT PRIMARY KEY, title VARCHAR(40))");
                try
                {
                    // The empty DataTable from SELECT * serves as the insert target: Update writes
                    // the two added rows, and a second table filtered to id 2 carries one changed
                    // row, so the reader later sees "first" then "changed".
                    DataTable rows = db.GetDataTable("SELECT * FROM " + table);
                    rows.Rows.Add(1, "first");
                    rows.Rows.Add(2, "second");
                    db.Update(rows);
                    rows = db.GetDataTable("SELECT * FROM " + table + " WHERE id = 2");
                    rows.Rows[0]["title"] = "changed";
                    db.Update(rows);

                    IDbCommand cmd = null;
                    using (IDataReader reader = db.GetDataReader("SELECT title FROM " + table + " ORDER BY id", ref cmd))
                    {
                        Assert.True(reader.Read());
                        Assert.Equal("first", reader.GetString(0));
                        Assert.True(reader.Read());
                        Assert.Equal("changed", reader.GetString(0));
                    }
                    // MySQL returns COUNT(*) as a 64-bit value, hence GetInt64 and 2L.
                    using (IDataReader reader = db.Connection.GetDataReader("SELECT COUNT(*) FROM " + db.GetTableName(table)))
                    {
                        Assert.True(reader.Read());
                        Assert.Equal(2L, reader.GetInt64(0));
                    }
                    // ContainsTable trims the name and ignores case; a name that only begins with
                    // the table's name does not match.
                    Assert.True(db.ContainsTable(" " + table.ToUpper() + " "));
                    Assert.False(db.ContainsTable(table + "_x"));
                    Assert.True(db.ContainsField(table, "TITLE"));
                    Assert.False(db.ContainsField(table, "author"));
                    // Table names are escaped with backticks and qualified with the Schema given
                    // in MySqlInfo.
                    Assert.Equal("`" + table + "`", db.EscapeTableName(table));
                    Assert.Equal(Settings.MySqlDatabase + "." + table, db.GetTableName(table));
                }
                finally
                {
                    db.Execute("DROP TABLE " + table);
                }
            }
        }

        [Fact]
        public void LegacyTrackingDatabaseKeepsRecordsErrorsAndRepositories()
        {
            // The tracking store is a new SQL Server Compact file; the second using block reopens
            // it to show that everything written in the first one persisted.
            DBConnectionInfo info = new DBConnectionInfo { FileName = Path.Combine(Elo.TempDir(), "tracking.sdf") };
            using (MigrationDatabase db = new MigrationDatabase(info))
            {
                db.Open();
                // UniqueID joins source, source ID, start page, end page, destination and
                // destination ID with underscores, giving A_5_1_3_B_77 here; a record without
                // pages uses 0 for both, and a null DocDstID leaves the last part empty, as in
                // A_7_0_0_B_.
                MigrationDocumentRecord record = new MigrationDocumentRecord { ArchiveSource = "A", DocSrcID = 5, StartPage = 1, EndPage = 3, ArchiveDest = "B", DocDstID = "77", DocSourceGUID = "(SRC)" };
                record.InvalidFileNames.Add("p2.tif");
                db.WriteRecord(record);
                Assert.Equal("A_5_1_3_B_77", record.UniqueID);
                db.WriteRecord(new MigrationDocumentRecord { ArchiveSource = "A", DocSrcID = 9, ArchiveDest = "B", DocDstID = "78" });
                db.WriteRecord(new MigrationDocumentRecord { ArchiveSource = "A", DocSrcID = 7, ArchiveDest = "B", DocDstID = null });
                // Two errors for the same document leave one row with the later text, and the
                // error's ID ends in -1 as its destination ID, hence A_6_1_1_B_-1 below.
                db.WriteError(6, 1, 1, "A", "B", 3, "unreadable");
                db.WriteError(6, 1, 1, "A", "B", 4, "still unreadable");
                // Writing a repository with an existing Id replaces its name rather than adding a
                // second row.
                db.WriteRepository(new MigrationRepositoryRecord { Id = "A", Name = "Old", Type = "src", System = "Legacy" });
                db.WriteRepository(new MigrationRepositoryRecord { Id = "A", Name = "Renamed", Type = "src", System = "Legacy" });
            }

            using (MigrationDatabase db = new MigrationDatabase(info))
            {
                db.Open();
                Assert.Equal("77", db.ReadRecord("A", 5, 1, 3).DocDstID);
                Assert.Equal(5, db.ReadRecord("A", "(SRC)").DocSrcID);
                Assert.Equal("A_9_0_0_B_78", db.ReadRecord(new[] { "DocSrcID = 9" }).UniqueID);
                // Only an exact page range matches: 1 to 2 misses the record stored for 1 to 3.
                Assert.Null(db.ReadRecord("A", 5, 1, 2));
                // GetLastDocID gives the source ID of the last record written for a source, 7 and
                // not the larger 9, and -1 for a source with none; once the 7 record is deleted it
                // gives 9.
                Assert.Equal(7, db.GetLastDocID("A"));
                Assert.Equal(-1, db.GetLastDocID("Z"));
                Assert.Equal("p2.tif", db.GetDataTable("SELECT FileName FROM tblInvalidFiles WHERE DocUniqueID = 'A_5_1_3_B_77'").Rows[0][0]);
                DataTable errors = db.GetDataTable("SELECT * FROM tblErrors");
                Assert.Equal("A_6_1_1_B_-1", errors.Rows.Cast<DataRow>().Single()["DocUniqueID"]);
                Assert.Equal("still unreadable", errors.Rows[0]["ErrorText"]);
                Assert.Equal("Renamed", db.GetDataTable("SELECT * FROM tblRepositories").Rows.Cast<DataRow>().Single()["RepositoryName"]);

                db.DeleteRecord("A_7_0_0_B_");
                Assert.Equal(9, db.GetLastDocID("A"));
                // Reset removes the document records, while the error table keeps its row.
                db.Reset();
                Assert.Null(db.ReadRecord(new[] { "1 = 1" }));
                Assert.Equal(1, db.GetDataTable("SELECT * FROM tblErrors").Rows.Count);
            }
        }

        [Fact]
        public void DbProfilesOpenTheirProvidersConnection()
        {
            // For MySql the profile's connection string is the server part alone, without a
            // Provider= prefix.
            MigrationDbProfile mySql = new MigrationDbProfile { Provider = MigrationDbProvider.MySql, ConnectionString = Settings.MySqlServer, UserName = Settings.MySqlUser, Password = Settings.MySqlPassword };
            using (IDbConnection connection = mySql.OpenConnection())
            {
                Assert.IsType<MySqlConnection>(connection);
                Assert.Equal(ConnectionState.Open, connection.State);
            }

            string sdf = Path.Combine(Elo.TempDir(), "profile.sdf");
            // The Compact provider needs an existing database file, so SqlCeEngine creates it
            // before OpenConnection.
            new SqlCeEngine("Data Source=" + sdf).CreateDatabase();
            using (IDbConnection connection = new MigrationDbProfile { Provider = MigrationDbProvider.MSSqlServerCE, ConnectionString = "Data Source=" + sdf, UserName = "sa" }.OpenConnection())
            {
                Assert.Equal(ConnectionState.Open, connection.State);
            }

            // ODP gets as far as connecting and fails there with a DbException, while DB2 and
            // SQLite are refused at once with NotImplementedException carrying the provider's
            // name.
            Assert.ThrowsAny<DbException>(() => new MigrationDbProfile { Provider = MigrationDbProvider.ODP, ConnectionString = "Data Source=localhost:1/ORCL" }.OpenConnection());
            Assert.Equal("DB2", Assert.Throws<NotImplementedException>(() => new MigrationDbProfile { Provider = MigrationDbProvider.DB2, ConnectionString = "" }.OpenConnection()).Message);
            Assert.Equal("SQLite", Assert.Throws<NotImplementedException>(() => new MigrationDbProfile { Provider = MigrationDbProvider.SQLite, ConnectionString = "" }.OpenConnection()).Message);

            // Init registers the driver connection types; the test expects six of them,
            // SqlCeConnection among them.
            DBDriverInit.Init();
            Assert.Contains(typeof(SqlCeConnection), DBDriverInit.DBDriverTypes);
            Assert.Equal(6, DBDriverInit.DBDriverTypes.Count);
        }
    }
}
