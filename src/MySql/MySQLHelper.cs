/*
 * Runs a private mysqld instance from an unpacked server directory and shuts it down again.
 * MySqlStandaloneInfo holds the source directory, a work directory that defaults to the source
 * path plus ".work", and the port; it finds mysqld.exe and mysqladmin.exe by searching the source
 * tree, and FromString parses a "dir,port" string. MySqlStandaloneRunner.Run creates the work,
 * data and logs folders and writes my.ini into the work directory. It initializes the data
 * directory once, then launches the server without waiting for it. Stop passes that same my.ini to
 * mysqladmin, so Run must have written it first.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Belveza.ECM.Migration.Common.MySql
{
    public class MySqlStandaloneInfo
    {
        public string SourceDir { get; set; }
        private string m_workDir;
        /// <summary>
        /// An explicitly set value wins; otherwise SourceDir "C:\mysql" yields "C:\mysql.work", and
        /// the result is null or empty when both are unset.
        /// </summary>
        public string WorkDir
        {
            get
            {
                string result = m_workDir;
                if(string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(SourceDir))
                {
                    result = SourceDir + ".work";
                }
                return result;
            }
            set { m_workDir = value; }
        }

        public int Port { get; set; } = 55555;
        public string User { get; set; } = "root";

        public bool Stop { get; set; }

        /// <summary>
        /// Throws DirectoryNotFoundException when SourceDir is missing and FileNotFoundException
        /// when no match exists; when several copies exist, the first entry GetFiles returns is
        /// used.
        /// </summary>
        public string GetMysqldExe()
        {
            if(!System.IO.Directory.Exists(SourceDir))
            {
                throw new System.IO.DirectoryNotFoundException("Cannot find " + SourceDir);
            }

            string[] files = System.IO.Directory.GetFiles(SourceDir, "mysqld.exe", System.IO.SearchOption.AllDirectories);
            if(files.Length > 0)
            {
                return files[0];
            }
            else
            {
                throw new System.IO.FileNotFoundException("Cannot find mysqld.exe");
            }
        }

        /// <summary>
        /// Follows the same search and failure rules as GetMysqldExe, but for the admin tool that
        /// Stop runs.
        /// </summary>
        public string GetMysqlAdminExe()
        {
            if (!System.IO.Directory.Exists(SourceDir))
            {
                throw new System.IO.DirectoryNotFoundException("Cannot find " + SourceDir);
            }

            string[] files = System.IO.Directory.GetFiles(SourceDir, "mysqladmin.exe", System.IO.SearchOption.AllDirectories);
            if (files.Length > 0)
            {
                return files[0];
            }
            else
            {
                throw new System.IO.FileNotFoundException("Cannot find mysqladmin.exe");
            }
        }

        /// <summary>
        /// "C:\mysql,3307" gives SourceDir "C:\mysql" and Port 3307; a lone directory keeps port
        /// 55555, fields after the second are ignored, and a non-numeric port makes Convert.ToInt32
        /// throw FormatException.
        /// </summary>
        public static MySqlStandaloneInfo FromString(string strin)
        {
            string[] splits = strin.Split(',');
            MySqlStandaloneInfo info = new MySqlStandaloneInfo();

            for(int i=0; i<splits.Length; i++)
            {
                string strval = splits[i];
                switch(i)
                {
                    case 0:
                        info.SourceDir = strval;
                        break;
                    case 1:
                        info.Port = Convert.ToInt32(strval);
                        break;
                }
            }

            return info;
        }
    }

    public class MySqlStandaloneRunner
    {
        MySqlStandaloneInfo m_info;

        public MySqlStandaloneRunner(MySqlStandaloneInfo info)
        {
            m_info = info;
        }

        public void Run()
        {
            string mysqlWorkDir = m_info.WorkDir;
            string mysqlSourceDir = m_info.SourceDir;
            string mysqlDataDir = null;
            string mysqlLogDir = null;
            // The executable is located first, so a missing binary fails before any directory is
            // created.
            string mysqldExe = m_info.GetMysqldExe();

            if(!System.IO.Directory.Exists(mysqlWorkDir))
            {
                System.IO.Directory.CreateDirectory(mysqlWorkDir);
            }

            mysqlDataDir = Path.Combine(mysqlWorkDir, "data");
            mysqlLogDir = Path.Combine(mysqlWorkDir, "logs");
            if (!System.IO.Directory.Exists(mysqlDataDir))
            {
                System.IO.Directory.CreateDirectory(mysqlDataDir);
            }
            if (!System.IO.Directory.Exists(mysqlLogDir))
            {
                System.IO.Directory.CreateDirectory(mysqlLogDir);
            }
                                   
            string errorLog = Path.Combine(mysqlLogDir, "error_log.err");
            string sourceMyIni = Path.Combine(mysqlSourceDir, "my-default.ini");
            string newMyIni = Path.Combine(mysqlWorkDir, "my.ini");
            string dbDirectory = Path.Combine(mysqlDataDir, "mysql");

            // my.ini is rebuilt from the template on every Run, so manual edits to it are lost;
            // the [mysqladmin] section gives Stop the port and user to connect with.
            if(File.Exists(sourceMyIni))
            {
                string iniFileContents = 
                    $@"# set basedir to your installation path
basedir = ""{mysqlSourceDir}""
# set datadir to the location of your data directory
datadir = ""{mysqlDataDir}""
# The port number to use when listening for TCP/IP connections. On Unix and Unix-like systems, the port number must be
# 1024 or higher unless the server is started by the root system user.
port = ""{m_info.Port}""
# Log errors and startup messages to this file.
log-error = ""{errorLog}""

[mysqladmin]
user = ""root""
port = ""{m_info.Port}""";

                string newFileContents =
                    File.ReadAllText(sourceMyIni) + "\r\n" + iniFileContents;


                File.WriteAllText(newMyIni, newFileContents);
            }
            else
            {
                // Without the template, Run stops here, before the server is initialized or
                // started.
                throw new Exception("Cannot find source my ini file: " + sourceMyIni);
            }

            // The presence of data\mysql marks a completed initialization; --initialize-insecure
            // creates the root account with an empty password, which matches the user in the
            // [mysqladmin] section.
            if (!Directory.Exists(dbDirectory))
            {
                ProcessStartInfo psi = new ProcessStartInfo(mysqldExe, "--defaults-file=\"" + newMyIni + "\" --initialize-insecure --console");
                psi.UseShellExecute = false;

                using (Process proc = Process.Start(psi))
                {
                    proc.WaitForExit();

                    if(proc.ExitCode != 0)
                    {
                        // The partial data\mysql directory is removed so the next Run retries
                        // initialization instead of skipping it.
                        if (Directory.Exists(dbDirectory))
                        {
                            Directory.Delete(dbDirectory, true);
                        }
                        throw new Exception("Error initializing MySQL instance with exit code: " + proc.ExitCode.ToString());
                    }
                }
            }

            {
                // The server runs in its own console window; the using block only releases the
                // Process handle and does not wait, so Run returns while mysqld keeps running.
                ProcessStartInfo psi = new ProcessStartInfo(mysqldExe, "--defaults-file=\"" + newMyIni + "\" --console");
                psi.UseShellExecute = false;
                psi.WindowStyle = ProcessWindowStyle.Normal;
                psi.CreateNoWindow = false;

                using (Process proc = Process.Start(psi))
                {
                }
            }
        }

        public void Stop()
        {
            string mysqlAdminExe = m_info.GetMysqlAdminExe();
            string newMyIni = Path.Combine(m_info.WorkDir, "my.ini");

            // mysqladmin reads the port and user from the [mysqladmin] section of the my.ini that
            // Run wrote; this method waits only for mysqladmin itself to exit.
            ProcessStartInfo psi = new ProcessStartInfo(mysqlAdminExe, "--defaults-file=\"" + newMyIni + "\" shutdown");
            psi.UseShellExecute = false;

            using(Process proc = Process.Start(psi))
            {
                proc.WaitForExit();                
            }
        }
    }
}
