/*
 * Fulfils the migrator contract without migrating anything. Start sets up logging for the archive
 * and writes a single entry, and Dispose marks the migrator disposed and shuts that logging down.
 * The counters, LastError and the time values report either fixed or untouched values.
 */
using System;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// A migrator for the <see cref="FakeArchive"/> that only writes a start entry to its log
	/// </summary>
	public class FakeArchiveMigrator : ArchiveMigratorBase
	{
		protected FakeArchive _archive;
		protected bool _cancel;
		/// <summary>
		/// This class never assigns the document and error counters, so they read 0 unless a
		/// subclass sets them.
		/// </summary>
		protected int _docCount;
		protected int _docIndex;
		protected int _errorCount;
		protected int _endDocID;
		protected bool _isDisposed;
		protected int _lastDocID;
		protected string _lastFileName;
		protected bool _simulationMode;

		public FakeArchiveMigrator(FakeArchive archive)
		{
			_archive = archive;
		}

		/// <summary>
		/// The value is only stored; Start doesn't read it and returns right after logging.
		/// </summary>
		public override bool Cancel
		{
			get
			{
				return _cancel;
			}
			set
			{
				_cancel = value;
			}
		}

		public override void Dispose()
		{
			_isDisposed = true;
			ShutdownLogging();
		}

		public override int DocCount
		{
			get
			{
				return _docCount;
			}
		}

		public override int DocIndex
		{
			get
			{
				return _docIndex;
			}
		}

		public override int EndDocID
		{
			get
			{
				return _endDocID;
			}
			set
			{
				_endDocID = value;
			}
		}

		public override int LastDocID
		{
			get
			{
				return _lastDocID;
			}
			set
			{
				_lastDocID = value;
			}
		}

		public override int ErrorCount
		{
			get
			{
				return _errorCount;
			}
		}

		public override bool IsDisposed
		{
			get
			{
				return _isDisposed;
			}
		}

		public override void Start()
		{
			SetupLogging(_archive);
			_logger.InfoFormat("Start");
		}

		public override Exception LastError
		{
			get
			{
				return null;
			}
		}

		public override string LastFileName
		{
			get
			{
				return _lastFileName;
			}
			set
			{
				_lastFileName = value;
			}
		}

		/// <summary>
		/// SkippedEntries and the three time properties always return 0 here, whatever a run did.
		/// </summary>
		public override int SkippedEntries
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// The value is only stored; no code in this class reads it.
		/// </summary>
		public override bool SimulationMode
		{
			get
			{
				return _simulationMode;
			}
			set
			{
				_simulationMode = value;
			}
		}

		public override int TimeStopped
		{
			get
			{
				return 0;
			}
		}

		public override int TimeStarted
		{
			get
			{
				return 0;
			}
		}

		public override int TimeSkipped
		{
			get
			{
				return 0;
			}
		}
	}
}
