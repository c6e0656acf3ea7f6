/*
 * Helpers that place a migrator's log file next to the application's rolling log.
 */
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;

namespace Belveza.ECM.Migration.Common
{
	public static class LogUtils
	{
		/// <summary>
		/// Returns the first RollingFileAppender in the default log4net repository, or null when
		/// none is configured.
		/// </summary>
		public static RollingFileAppender GetRollingFileAppender()
		{
			RollingFileAppender rollingLogAppender = null;
			foreach( log4net.Appender.IAppender app in log4net.LogManager.GetRepository().GetAppenders())
			{
				if( app is RollingFileAppender)
				{
					rollingLogAppender = app as RollingFileAppender;
					break;
				}
			}
			return rollingLogAppender;
		}

		public static string GetArchiveMigratorLogFileName(ArchiveBase archive)
		{
			string fileNameBase = "Migrator-" + archive.ArchiveID;
			RollingFileAppender rfa = GetRollingFileAppender();
			string logFile = null;
			if( rfa != null )
			{
				// If the appender writes to C:\logs\app.log and ArchiveID is 5, this gives
				// C:\logs\Migrator-5.log; without a rolling appender the result is null.
				logFile = Path.Combine( Path.GetDirectoryName(rfa.File), fileNameBase + ".log" );
			}
			return logFile;
		}
	}
}
