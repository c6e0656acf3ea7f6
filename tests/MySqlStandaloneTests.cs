/*
 * Starts a MySQL server from a copied bundle directory through MySqlStandaloneRunner and checks
 * that its data survives a stop and a restart. MySqlStandaloneInfo is parsed from a
 * "directory,port" string and gives the runner its paths and port. The tests reach the server over
 * TCP through a Query helper that retries until the server answers or the time runs out.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Belveza.ECM.Migration.Common.MySql;
using MySql.Data.MySqlClient;
using Xunit;

namespace CYMEVEL.Migration.Common.Tests
{
    /// <summary>J20: a standalone MySQL started from a bundle directory (the MariaDB stand-in bundle).</summary>
    public class MySqlStandaloneTests
    {
        [Fact]
        public void InfoIsReadFromItsStringAndNeedsTheBundle()
        {
            // The work directory is the bundle path with ".work" appended. A string without a port
            // falls back to 55555. A missing bundle directory fails with
            // DirectoryNotFoundException, while an existing directory without the executables
            // fails with FileNotFoundException.
            MySqlStandaloneInfo info = MySqlStandaloneInfo.FromString("/opt/mysql,3307");
            Assert.Equal("/opt/mysql.work", info.WorkDir);
            Assert.Equal(3307, info.Port);
            Assert.Equal(55555, MySqlStandaloneInfo.FromString("/opt/mysql").Port);
            Assert.Throws<DirectoryNotFoundException>(() => MySqlStandaloneInfo.FromString("/no/such/dir").GetMysqldExe());
            Assert.Throws<FileNotFoundException>(() => MySqlStandaloneInfo.FromString(Elo.TempDir()).GetMysqlAdminExe());
        }

        [Fact]
        public void RunnerInitialisesOnceServesAndStops()
        {
            string root = Elo.TempDir();
            string bundle = Path.Combine(root, "mysql");
            CopyBundle(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MySqlBundle"), bundle);
            // Binding port 0 on loopback lets the OS pick a free port. The listener is stopped at
            // once so the server can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            MySqlStandaloneInfo info = MySqlStandaloneInfo.FromString(bundle + "," + port);
            MySqlStandaloneRunner runner = new MySqlStandaloneRunner(info);
            string connection = "Server=localhost;Protocol=Tcp;Port=" + port + ";Uid=root;Pwd=;SslMode=None";

            // Stop sits in finally so that a failed query does not leave the server process
            // running into later tests.
            runner.Run();
            try
            {
                Query(connection, "CREATE DATABASE kept");
            }
            finally
            {
                runner.Stop();
            }
            // Once stopped, the server's system database is on disk under the work directory. A
            // one-second query attempt then fails instead of waiting the default minute.
            Assert.True(Directory.Exists(Path.Combine(info.WorkDir, "data", "mysql")));
            Assert.ThrowsAny<Exception>(() => Query(connection, "SELECT 1", 1));

            // The second run must reuse that data directory, because the database created before
            // the stop is still listed.
            runner.Run();
            try
            {
                Assert.Equal("kept", Query(connection, "SHOW DATABASES LIKE 'kept'"));
            }
            finally
            {
                runner.Stop();
            }
        }

        /// <summary>
        /// Copies recursively. File.Copy does not overwrite, so the target must be a fresh
        /// directory.
        /// </summary>
        private static void CopyBundle(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string dir in Directory.GetDirectories(from))
                CopyBundle(dir, Path.Combine(to, Path.GetFileName(dir)));
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }

        /// <summary>The query's first value, waiting up to the given seconds for the server to answer.</summary>
        private static string Query(string connectionString, string sql, int seconds = 60)
        {
            // Retries every 250 ms until the deadline. Only MySqlException is swallowed, and only
            // before the deadline, so 60 seconds allow at most about 240 attempts before the last
            // error propagates. Any other exception escapes at once.
            for (DateTime end = DateTime.Now.AddSeconds(seconds); ; Thread.Sleep(250))
            {
                try
                {
                    using (MySqlConnection conn = new MySqlConnection(connectionString))
                    using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                    {
                        conn.Open();
                        return Convert.ToString(cmd.ExecuteScalar());
                    }
                }
                catch (MySqlException) when (DateTime.Now < end)
                {
                }
            }
        }
    }
}
