/*
 * Exercises MigrationDatabaseXpo, the document tracking database on DevExpress XPO, mostly on
 * SQLite files in a fresh temp directory per test. Several tests write through one instance,
 * dispose it and reopen the same file, so the assertions check stored state rather than objects
 * still held in a session. Repositories are registered first and documents refer to them. Records,
 * errors, imports, statistics and deletions all go through the database object. The last test
 * repeats the main calls on MariaDB in a uniquely named database that it drops afterwards.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using Belveza.ECM.Migration.Common;
using Belveza.ECM.Migration.Common.Schema;
using DevExpress.Data.Filtering;
using Xunit;

namespace CYMEVEL.Migration.Common.Tests
{
    /// <summary>J7: the XPO tracking database on SQLite, and once on MariaDB.</summary>
    public class XpoTrackingTests
    {
        /// <summary>
        /// Each call gives a new directory, so no test sees another's tracking file.
        /// </summary>
        private static string NewDatabaseFile()
        {
            return Path.Combine(Elo.TempDir(), "tracking.db");
        }

        private static MigrationDatabaseXpo Open(string file)
        {
            MigrationDatabaseXpo db = new MigrationDatabaseXpo(new MigrationDbProfile { Provider = MigrationDbProvider.SQLite, ConnectionString = "Data Source=" + file });
            db.Open();
            return db;
        }

        private static MigrationDocument Document(MigrationDatabaseXpo db, MigrationRepository source, string id, MigrationStatus status)
        {
            // Creates the document in the database's own session and saves it at once through
            // WriteRecord.
            MigrationDocument doc = new MigrationDocument(db.Session) { RepositorySource = source, DocSourceID = id, Status = status };
            db.WriteRecord(doc);
            return doc;
        }

        [Fact]
        public void OpenRegistersAndReadsRepositories()
        {
            string file = NewDatabaseFile();
            using (MigrationDatabaseXpo db = Open(file))
            {
                // Registration is keyed by external id and type. The same pair returns the
                // existing repository and, as the reopened database shows, takes the new name. The
                // same id with another type creates a second repository.
                MigrationRepository rep = db.RegisterRepository("arc-1", "Old archive", "Source");
                Assert.Same(rep, db.RegisterRepository("arc-1", "Renamed archive", "Source"));
                Assert.NotSame(rep, db.RegisterRepository("arc-1", "Target", "Destination"));
                Assert.Equal("SQLite", db.GetDBSystemName());
            }

            // Second constructor form: a connection string that carries the XPO provider name
            // itself.
            using (MigrationDatabaseXpo db = new MigrationDatabaseXpo("XpoProvider=SQLite;Data Source=" + file))
            {
                db.Open();
                MigrationRepository rep = db.ReadRepository("arc-1");
                Assert.Equal("Renamed archive (Source)", rep.ToString());
                Assert.Null(db.ReadRepository("arc-2"));
                // Execute runs raw SQL on the same store, and a session query sees the change.
                // Only the Destination row is renamed.
                db.Execute("UPDATE MigrationRepository SET Name = 'By SQL' WHERE Type = 'Destination'");
                Assert.Equal(1, db.Session.Evaluate<MigrationRepository>(CriteriaOperator.Parse("Count()"), CriteriaOperator.Parse("Name = ?", "By SQL")));
            }

            // A null profile ends in ArgumentNullException once the database is built and opened.
            Assert.Throws<ArgumentNullException>(() => new MigrationDatabaseXpo((MigrationDbProfile)null).Open());
        }

        [Fact]
        public void ImportDataReadsStatusLinesAndRefusesIncompleteOnes()
        {
            using (MigrationDatabaseXpo db = Open(NewDatabaseFile()))
            {
                MigrationRepository source = db.RegisterRepository("src", "Source", "Source");
                MigrationRepository target = db.RegisterRepository("dst", "Target", "Destination");
                // The file is semicolon-separated with a header. Column names match regardless of
                // case, status is read by enum name and TimeForConversion as a number. S2 has an
                // empty destination id but status Error, and it is still accepted.
                string csv = Elo.TempFile("docsourceid;DOCDESTID;status;TimeForConversion\nS1;D1;Imported;1500\nS2;;Error;20\n", ".csv");

                db.ImportData(source, target, csv);

                MigrationDocument s1 = db.ReadRecord(source, "S1");
                Assert.Equal("D1", s1.DocDestID);
                Assert.Equal(MigrationStatus.Imported, s1.Status);
                Assert.Equal(1500L, s1.TimeForConversion);
                Assert.Same(target, s1.RepositoryDest);
                Assert.Equal(MigrationStatus.Error, db.ReadRecord(source, "S2").Status);

                // An unknown column fails with its name in the message. Without a status column,
                // an empty destination or source id is refused with a fixed message.
                Assert.Contains("Bogus", Assert.ThrowsAny<Exception>(() => db.ImportData(source, target, Elo.TempFile("DocSourceID;Bogus\nS3;x\n", ".csv"))).Message);
                Assert.Equal("Doc-destination ID is empty", Assert.ThrowsAny<Exception>(() => db.ImportData(source, target, Elo.TempFile("DocSourceID;DocDestID\nS4;\n", ".csv"))).Message);
                Assert.Equal("Doc-source ID is empty", Assert.ThrowsAny<Exception>(() => db.ImportData(source, target, Elo.TempFile("DocSourceID;DocDestID\n;D5\n", ".csv"))).Message);
                // The refused files add no records: only S1 and S2 exist for the source.
                Assert.Equal(2, db.CountRecords<MigrationDocument>(CriteriaOperator.Parse("RepositorySource = ?", source)));
            }
        }

        [Fact]
        public void RecordsAreReadByIdAndPagesAndErrorsAreRecorded()
        {
            string file = NewDatabaseFile();
            using (MigrationDatabaseXpo db = Open(file))
            {
                MigrationRepository source = db.RegisterRepository("src", "Source", "Source");
                MigrationRepository target = db.RegisterRepository("dst", "Target", "Destination");
                MigrationDocument pages = new MigrationDocument(db.Session) { RepositorySource = source, DocSourceID = "P", StartPage = 1, EndPage = 3, DocDestID = "(GUID)" };
                db.WriteRecord(pages);
                // An error for pages 4 to 6 becomes its own Error record beside the record for
                // pages 1 to 3. It carries the text and the destination repository.
                db.WriteError("P", 4, 6, source, target, 5, "page 5 unreadable");
                // Two errors for the same document id without pages update a single record, so the
                // later text wins.
                db.WriteError("Q", null, null, source, target, 1, "first");
                db.WriteError("Q", null, null, source, target, 2, "second");
            }

            using (MigrationDatabaseXpo db = Open(file))
            {
                MigrationRepository source = db.ReadRepository("src");
                Assert.Equal("(GUID)", db.ReadRecord(source, "P", 1, 3).DocDestID);
                MigrationDocument error = db.ReadRecord(source, "P", 4, 6);
                Assert.Equal(MigrationStatus.Error, error.Status);
                Assert.Equal("page 5 unreadable", error.ErrorText);
                Assert.Equal("dst", error.RepositoryDest.ExternalId);
                // Page ranges are matched exactly: 2 to 3 finds nothing, although it lies inside 1
                // to 3.
                Assert.Null(db.ReadRecord(source, "P", 2, 3));
                Assert.Equal("second", db.ReadRecord(source, "Q").ErrorText);
                Assert.Equal(1, db.CountRecords<MigrationDocument>(CriteriaOperator.Parse("DocSourceID = ?", "Q")));
            }
        }

        [Fact]
        public void SyncStatisticsCountsErrorsPerRepository()
        {
            using (MigrationDatabaseXpo db = Open(NewDatabaseFile()))
            {
                MigrationRepository failing = db.RegisterRepository("a", "Failing", "Source");
                MigrationRepository clean = db.RegisterRepository("b", "Clean", "Source");
                // A stale count on the clean repository, which SyncStatistics must reset.
                clean.ErrorCount = 7;
                db.WriteRecord(clean);
                Document(db, failing, "1", MigrationStatus.Error);
                Document(db, failing, "2", MigrationStatus.IntegrityError);
                Document(db, failing, "3", MigrationStatus.Imported);
                Document(db, clean, "4", MigrationStatus.Imported);

                // Error and IntegrityError both count, Imported does not. Each repository's
                // ErrorCount is set to its count. The returned text has one "Name --> count" line
                // ending in CRLF, only for repositories with errors.
                Assert.Equal("Failing --> 2\r\n", db.SyncStatistics());
                Assert.Equal(2, failing.ErrorCount);
                Assert.Equal(0, clean.ErrorCount);
            }
        }

        [Fact]
        public void DeleteRepositoryRecordsRemovesAllOrOneStatus()
        {
            string file = NewDatabaseFile();
            using (MigrationDatabaseXpo db = Open(file))
            {
                MigrationRepository first = db.RegisterRepository("a", "First", "Source");
                MigrationRepository second = db.RegisterRepository("b", "Second", "Source");
                Document(db, first, "1", MigrationStatus.Error);
                Document(db, first, "2", MigrationStatus.Imported);
                Document(db, first, "3", MigrationStatus.Imported);
                Document(db, second, "4", MigrationStatus.Error);

                // The status overload deletes only records with that status for the repository,
                // leaving its Error record.
                db.DeleteRepositoryRecords(first, MigrationStatus.Imported);
                Assert.Equal(1, db.CountRecords<MigrationDocument>(CriteriaOperator.Parse("RepositorySource = ?", first)));
                Assert.Equal(1, db.CountRecords<MigrationDocument>(CriteriaOperator.Parse("RepositorySource = ? And Status = ?", first.Oid, MigrationStatus.Error)));

                // The external-id overload deletes every record of that repository and leaves the
                // other repository's single record.
                db.DeleteRepositoryRecords("a");
                Assert.Equal(0, db.CountRecords<MigrationDocument>(CriteriaOperator.Parse("RepositorySource = ?", first)));
                Assert.Equal(1, db.CountRecords<MigrationDocument>(CriteriaOperator.Parse("True")));
            }
        }

        [Fact]
        public void InvalidFilesAreSynchronisedAndConversionTimeIsStored()
        {
            string file = NewDatabaseFile();
            using (MigrationDatabaseXpo db = Open(file))
            {
                MigrationRepository source = db.RegisterRepository("src", "Source", "Source");
                MigrationDocument doc = new MigrationDocument(db.Session) { RepositorySource = source, DocSourceID = "T" };
                // Each sync replaces the file list: after a,b then b,c, only b and c remain. The
                // second sync is stored without another WriteRecord call by the time the database
                // is disposed.
                doc.SyncInvalidFiles(new StringCollection { "a.tif", "b.tif" });
                // StartTime followed by a 30 ms sleep means the stored conversion time is expected
                // between 30 and 60000.
                doc.StartTime();
                Thread.Sleep(30);
                db.WriteRecord(doc);
                doc.SyncInvalidFiles(new StringCollection { "b.tif", "c.tif" });
            }

            using (MigrationDatabaseXpo db = Open(file))
            {
                MigrationDocument doc = db.ReadRecord(db.ReadRepository("src"), "T");
                Assert.Equal(new[] { "b.tif", "c.tif" }, doc.InvalidFiles.Select(f => f.FileName).OrderBy(n => n));
                Assert.InRange(doc.TimeForConversion.Value, 30L, 60000L);
            }
        }

        [Fact]
        public void TrackingDatabaseWorksOnMariaDb()
        {
            // Eight hex characters of a new GUID give each run its own database name, so runs do
            // not collide.
            string database = "migration_xpo_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            MigrationDbProfile profile = new MigrationDbProfile
            {
                Provider = MigrationDbProvider.MySql,
                ConnectionString = Settings.MySqlServer + ";Database=" + database,
                UserName = Settings.MySqlUser,
                Password = Settings.MySqlPassword
            };
            using (MigrationDatabaseXpo db = new MigrationDatabaseXpo(profile))
            {
                db.Open();
                try
                {
                    MigrationRepository source = db.RegisterRepository("src", "Source", "Source");
                    Document(db, source, "1", MigrationStatus.Error);
                    // No destination repository is given, and the error updates document 1 written
                    // just before.
                    db.WriteError("1", null, null, source, null, 3, "again");

                    Assert.Equal("MySql", db.GetDBSystemName());
                    Assert.Equal("again", db.ReadRecord(source, "1").ErrorText);
                    Assert.Equal("Source --> 1\r\n", db.SyncStatistics());
                    db.DeleteRepositoryRecords(source, MigrationStatus.Error);
                    Assert.Equal(0, db.CountRecords<MigrationDocument>(CriteriaOperator.Parse("True")));
                    // GetTableSchema returns rows with a COLNAME column. The reference to the
                    // source repository is stored as a RepositorySource column.
                    string[] columns = db.GetTableSchema("MigrationDocument", database).Rows.Cast<System.Data.DataRow>().Select(r => (string)r["COLNAME"]).ToArray();
                    Assert.Contains("DocSourceID", columns);
                    Assert.Contains("RepositorySource", columns);
                }
                finally
                {
                    // Dropped in finally so that a failing assertion still removes the test
                    // database.
                    db.Execute("DROP DATABASE " + database);
                }
            }
        }
    }
}
