/*
 * Tests MigrationJobCoordinator with a stub archive and migrator: the thread limit, refilling from
 * the queue when a job finishes, stop and restart, reference profiles, simulation mode and
 * per-archive log files. TestArchive creates a fresh TestMigrator on each GetMigrator call and
 * remembers it with the profile it received, so tests reach the migrator through the job.
 * TestMigrator.Start spawns a thread that waits on an event and then raises the finished progress
 * event, so a job stays Running until Finish or Cancel sets that event. Status changes arrive from
 * those threads, which is why the tests poll with WaitFor.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Belveza.ECM.Migration.Common;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Xunit;

namespace CYMEVEL.Migration.Common.Tests
{
    /// <summary>J11: job coordination and per-job logs.</summary>
    public class JobCoordinationTests
    {
        /// <summary>An archive as a plug-in supplies one; its migrators run until told to finish.</summary>
        private class TestArchive : ArchiveBase
        {
            /// <summary>
            /// Set by GetMigrator, so tests can check which profile the coordinator passed and
            /// drive the migrator it created.
            /// </summary>
            public MigrationProfile LastProfile;
            public TestMigrator LastMigrator;

            public string Location { get; set; }

            public override IArchiveIntegrityChecker GetIntegrityChecker(MigrationProfile profile)
            {
                throw new NotSupportedException();
            }

            public override IArchiveMigrator GetMigrator(MigrationProfile profile)
            {
                LastProfile = profile;
                return LastMigrator = new TestMigrator();
            }
        }

        private class TestMigrator : ArchiveMigratorBase
        {
            /// <summary>
            /// Signalled by Finish or by setting Cancel to true; the worker thread started in Start
            /// waits on it.
            /// </summary>
            private readonly ManualResetEventSlim _finish = new ManualResetEventSlim();
            private bool _cancel, _disposed;

            public int Starts;
            public void Finish() { _finish.Set(); }

            /// <summary>
            /// Setting Cancel also releases the waiting worker thread, so a stop request ends the
            /// run with a finished progress event, which the coordinator reports as Paused.
            /// </summary>
            public override bool Cancel { get { return _cancel; } set { _cancel = value; if (value) _finish.Set(); } }
            public override bool IsDisposed { get { return _disposed; } }
            public override bool SimulationMode { get; set; }
            public override void Dispose() { _disposed = true; }

            /// <summary>
            /// The cancel flag and the event are reset on every start, so a restarted migrator runs
            /// again until the next Finish or Cancel; Starts counts the calls for the restart
            /// checks.
            /// </summary>
            public override void Start()
            {
                Starts++;
                _cancel = false;
                _finish.Reset();
                new Thread(() => { _finish.Wait(); RaiseProgressFinished(); }).Start();
            }

            public override int DocCount { get { return 0; } }
            public override int DocIndex { get { return 0; } }
            public override int EndDocID { get; set; }
            public override int LastDocID { get; set; }
            public override int ErrorCount { get { return 0; } }
            public override Exception LastError { get { return null; } }
            public override string LastFileName { get; set; }
            public override int SkippedEntries { get { return 0; } }
            public override int TimeStopped { get { return 0; } }
            public override int TimeStarted { get { return 0; } }
            public override int TimeSkipped { get { return 0; } }
        }

        /// <summary>
        /// Polls up to 200 times with 25 ms sleeps, about five seconds in all, then asserts the
        /// condition, so a timeout fails the test instead of hanging it.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(25);
            Assert.True(condition());
        }

        private static MigrationJob Job(JobType type, MigrationProfile profile = null)
        {
            // All jobs share the archive name and the arguments 1 and 10; without a profile a
            // fresh MigrationProfile is used.
            return new MigrationJob(new TestArchive { Name = "Archive" }, profile ?? new MigrationProfile(), 1, 10, type);
        }

        private static TestMigrator Migrator(MigrationJob job)
        {
            return ((TestArchive)job.Archive).LastMigrator;
        }

        [Fact]
        public void CoordinatorKeepsTheThreadLimitRefillsStopsAndRestarts()
        {
            MigrationJob[] jobs = { Job(JobType.Migration), Job(JobType.Migration), Job(JobType.Migration) };
            using (MigrationJobCoordinator coordinator = new MigrationJobCoordinator(jobs, 2))
            {
                coordinator.StartAll();
                // With a limit of two, StartAll starts the first two jobs and leaves the third
                // queued.
                Assert.Equal(2, coordinator.Runners.Count);
                Assert.Equal(new[] { JobStatus.Running, JobStatus.Running, JobStatus.Queued }, jobs.Select(j => j.Status).ToArray());

                // Finishing the first job frees a slot: it ends Finished with its migrator
                // disposed, and the queued job starts.
                Migrator(jobs[0]).Finish();
                WaitFor(() => jobs[2].Status == JobStatus.Running);
                Assert.Equal(JobStatus.Finished, jobs[0].Status);
                Assert.True(Migrator(jobs[0]).IsDisposed);

                // Stopping a job pauses it but leaves its migrator undisposed so it can resume;
                // StopAll then pauses the rest and empties Runners.
                coordinator.Stop(jobs[1]);
                WaitFor(() => jobs[1].Status == JobStatus.Paused);
                Assert.False(Migrator(jobs[1]).IsDisposed);
                coordinator.StopAll();
                WaitFor(() => jobs[2].Status == JobStatus.Paused);
                Assert.Empty(coordinator.Runners);

                TestMigrator paused = Migrator(jobs[1]);
                // Restarting a paused job reuses its migrator, which gets its second Start call; a
                // further Start on the running job leaves the count at 2.
                coordinator.Start(jobs[1]);
                Assert.Equal(JobStatus.Running, jobs[1].Status);
                Assert.Same(paused, jobs[1].Runner);
                Assert.Equal(2, paused.Starts);
                coordinator.Start(jobs[1]);
                Assert.Equal(2, paused.Starts);
                Assert.Single(coordinator.Runners);
                paused.Finish();
                WaitFor(() => jobs[1].Status == JobStatus.Finished);
                // When the restarted job finishes, the paused job 2 is not picked up to fill the
                // freed slot.
                Assert.Equal(JobStatus.Paused, jobs[2].Status);
            }
        }

        [Fact]
        public void CoordinatorHandsOnReferenceProfilesAndSimulation()
        {
            MigrationProfileCollection profiles = new MigrationProfileCollection();
            MigrationProfile target = new MigrationProfile { UniqueIdentifier = "base" };
            // The referring profile points at target by ID, and the archive is expected to receive
            // target, not referring.
            MigrationProfile referring = new MigrationProfile { UniqueIdentifier = "ref", RefProfileId = target.ID };
            profiles.Add(target);
            profiles.Add(referring);
            MigrationJob[] jobs = { Job(JobType.Migration, referring), Job(JobType.MigrationSimulate), Job(JobType.Migration) };

            // Only the first two jobs run here; the third is kept for the demo-mode check below.
            using (MigrationJobCoordinator coordinator = new MigrationJobCoordinator(jobs.Take(2).ToArray(), 5))
            {
                coordinator.StartAll();
                Assert.Same(target, ((TestArchive)jobs[0].Archive).LastProfile);
                Assert.False(Migrator(jobs[0]).SimulationMode);
                Assert.True(Migrator(jobs[1]).SimulationMode);
            }

            // Demo mode forces simulation even for a plain Migration job; it is a static setting,
            // so finally resets it for the other tests.
            GlobalSettings.IsDemoMode = true;
            try
            {
                using (MigrationJobCoordinator coordinator = new MigrationJobCoordinator(new[] { jobs[2] }, 1))
                {
                    coordinator.StartAll();
                    Assert.True(Migrator(jobs[2]).SimulationMode);
                }
            }
            finally
            {
                GlobalSettings.IsDemoMode = false;
            }
            // Release any worker threads still waiting on their finish events.
            foreach (MigrationJob job in jobs)
                Migrator(job).Finish();
        }

        [Fact]
        public void FakeMigratorLogsIntoItsOwnFileBesideTheRootLog()
        {
            string dir = Elo.TempDir();
            // A rolling root log in a temp directory; the per-archive log is expected in the same
            // directory.
            RollingFileAppender root = new RollingFileAppender { File = Path.Combine(dir, "migration.log"), Layout = new PatternLayout("%date %message%newline"), DatePattern = ".yyyyMMdd" };
            root.ActivateOptions();
            BasicConfigurator.Configure(root);
            try
            {
                FakeArchive archive = new FakeArchive { ArchiveID = "fake7" };
                using (MigrationJobCoordinator coordinator = new MigrationJobCoordinator(new[] { new MigrationJob(archive, new MigrationProfile(), 0, 0, JobType.Migration) }, 1))
                {
                    coordinator.StartAll();
                }

                // The migrator log is named Migrator- plus the ArchiveID with a .log extension,
                // and its log4net repository must no longer be configured after the run.
                string log = LogUtils.GetArchiveMigratorLogFileName(archive);
                Assert.Equal(Path.Combine(dir, "Migrator-fake7.log"), log);
                Assert.Contains("Start", File.ReadAllText(log));
                Assert.DoesNotContain(LogManager.GetAllRepositories(), r => r.Name == "Migrator-fake7" && r.Configured);
            }
            finally
            {
                // Resetting the global log4net configuration stops this root appender from
                // reaching other tests.
                LogManager.ResetConfiguration();
            }
        }

        [Fact]
        public void ArchivePropertiesListTheConcreteTypeAndTheArchiveId()
        {
            // Name is set here but is not expected among the listed properties.
            TestArchive archive = new TestArchive { ArchiveID = "a1", Name = "not listed", Location = "/mnt" };

            var properties = archive.GetProperties();

            // Only ArchiveID and Location are expected as keys, so Name is left out.
            Assert.Equal(new[] { "ArchiveID", "Location" }, properties.Keys.OrderBy(k => k));
            Assert.Equal("/mnt", properties["Location"]);
        }
    }
}
