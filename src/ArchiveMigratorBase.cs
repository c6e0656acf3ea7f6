/*
 * Base for migrators: subclasses run the job and report counters through abstract members, using
 * the three protected Raise methods to signal errors, progress and completion. SetupLogging gives
 * each archive its own log4net repository, which writes to a separate rolling file beside the root
 * log. ShutdownLogging tears that repository down so it can be set up again.
 */
using System;
using log4net;
using log4net.Repository;
using log4net.Appender;
using log4net.Layout;
using System.IO;
using log4net.Core;
using log4net.Config;

namespace Belveza.ECM.Migration.Common
{
	public abstract class ArchiveMigratorBase : IArchiveMigrator, IArchiveJobRunner, IDisposable
	{
		#region Public events
		public event EventHandler ErrorOccured;

        public event EventHandler ProgressFinished;

        public event EventHandler ProgressChanged;
		#endregion

		#region Protected methods
		/// <summary>
		/// Each Raise method sends empty EventArgs and does nothing when no handler is attached, so
		/// listeners read the state they need from the migrator's properties.
		/// </summary>
		protected void RaiseErrorOccured()
		{
			if(ErrorOccured != null)
                ErrorOccured(this, new EventArgs());
		}

		protected void RaiseProgressFinished()
		{
			if(ProgressFinished != null)
                ProgressFinished(this, new EventArgs());
		}

		protected void RaiseProgressChanged()
		{
			if(ProgressChanged != null)
                ProgressChanged(this, new EventArgs());
		}
        #endregion

		#region public members
		public abstract bool Cancel { get; set; }

        public int MaxItems { get; set; }
        #endregion

		#region Public methods
		public abstract void Dispose();

		public abstract int DocCount { get;}
		public abstract int DocIndex { get;}
		public abstract int EndDocID { get; set; }
		public abstract int LastDocID { get; set; }

		public abstract int ErrorCount { get;}
		public abstract bool IsDisposed { get;}
		public abstract void Start();
		public abstract Exception LastError {get;}
		public abstract string LastFileName { get; set;} 		
		public abstract int SkippedEntries { get;}
		public abstract bool SimulationMode { get; set; }
		public abstract int TimeStopped {get;}
		public abstract int TimeStarted {get;}
		public abstract int TimeSkipped {get;}
        #endregion

		#region Protected members
		protected ILog _logger;
		protected ILoggerRepository _loggerRepository;
		#endregion

		#region Protected methods
		/// <summary>
		/// Shuts down and resets the job's repository, then clears the field so a later
		/// SetupLogging call builds it again; it does nothing when logging was never set up.
		/// </summary>
		protected void ShutdownLogging()
		{
			if (_loggerRepository != null)
			{
				LogManager.ShutdownRepository(_loggerRepository.Name);
				LogManager.ResetConfiguration(_loggerRepository.Name);
				_loggerRepository = null;
			}
		}

		protected void SetupLogging(ArchiveBase archive)
		{
			// if logging for this job is already setup, do nothing
			if (_loggerRepository != null)
				return;

			// One repository per archive id: for archive id "A7" the name is "Migrator-A7" and the
			// log file becomes Migrator-A7.log.
			string loggerName = "Migrator-" + archive.ArchiveID;
			// GetRepository throws when no repository of that name exists yet, and the catch then
			// creates it; a later call for the same archive reuses the existing one.
			try
			{
				_loggerRepository = LogManager.GetRepository(loggerName);
				_logger = LogManager.GetLogger(loggerName, GetType());
			}
			catch(Exception)
			{
				_loggerRepository = LogManager.CreateRepository(loggerName);
				_logger = LogManager.GetLogger(loggerName, GetType());
			}
			// Events below Info are dropped for this job's log.
			_loggerRepository.Threshold = Level.Info;

			// Only the first RollingFileAppender of the default repository is used as a template;
			// if there is none, the new repository gets no appender from here.
			foreach (IAppender appender in LogManager.GetRepository().GetAppenders())
			{
				if (appender is RollingFileAppender)
				{
					RollingFileAppender rootAppender = (RollingFileAppender)appender;
					RollingFileAppender fileAppender = new RollingFileAppender();
					// The job log goes in the same directory as the root appender's file.
					fileAppender.File = Path.Combine(Path.GetDirectoryName(rootAppender.File), loggerName + ".log");
					fileAppender.AppendToFile = true;
					fileAppender.RollingStyle = RollingFileAppender.RollingMode.Size;
					// Rolls by size at 100MB with a negative backup count, which log4net treats as
					// keeping every rolled file; CountDirection 0 numbers newer backups higher.
					fileAppender.MaxSizeRollBackups = -1;
					fileAppender.MaximumFileSize = "100MB";
					fileAppender.PreserveLogFileNameExtension = true;
					fileAppender.StaticLogFileName = true;
					fileAppender.CountDirection = 0;
                    // Copies the root layout's conversion pattern so job logs share its line
                    // format; the cast throws InvalidCastException if the root layout is not a
                    // PatternLayout.
                    fileAppender.Layout  = new PatternLayout() {ConversionPattern = ((PatternLayout)rootAppender.Layout).ConversionPattern} ;
					((PatternLayout)fileAppender.Layout).ActivateOptions();

					fileAppender.DatePattern = rootAppender.DatePattern;
					fileAppender.AppendToFile = true;
					fileAppender.ImmediateFlush = true;
					// ActivateOptions applies the settings made above; without it the appender
					// does not open its file.
					fileAppender.ActivateOptions();

					// Configure the new logger repository.
					BasicConfigurator.Configure(_loggerRepository, new IAppender[] { fileAppender });
					return;
				}
			}
		}
		#endregion
    }
}
