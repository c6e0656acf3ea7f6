/*
 * Describes one unit of queued work: an archive, the migration profile to run on it, a document id
 * range, and whether it is an integrity check, a migration or a simulation.
 * MigrationJobCoordinator reads these values, attaches the runner it creates, and moves Status
 * between Queued, Running, Paused and Finished. Every setter raises PropertyChanged, so bound
 * views follow these changes.
 */
using System.ComponentModel;

namespace Belveza.ECM.Migration.Common
{
	public class MigrationJob : INotifyPropertyChanged
	{
		private ArchiveBase _archive;
		private MigrationProfile _migrationProfile;
		private int _startDocID;
		private int _endDocID;
		private IArchiveJobRunner _runner;
		/// <summary>
		/// New jobs start Queued, the only status for which the coordinator starts a runner.
		/// </summary>
		private JobStatus _status = JobStatus.Queued;
		private JobType _type = JobType.IntegrityCheck;

		public MigrationJob(ArchiveBase archive, MigrationProfile migrationProfile, int startDocID, int endDocID, JobType jobType)
		{
			this._archive = archive;
			this._migrationProfile = migrationProfile;
			this._type = jobType;
			this._startDocID = startDocID;
			this._endDocID = endDocID;
		}

		public ArchiveBase Archive
		{
			get
			{
				return this._archive;
			}
			set
			{
				this._archive = value;
				this.RaisePropertyChangedEvent("Archive");
			}
		}

		public int EndDocID
		{
			get
			{
				return this._endDocID;
			}
			set
			{
				this._endDocID = value;
				this.RaisePropertyChangedEvent("EndDocID");
			}
		}

		public MigrationProfile MigrationProfile
		{
			get
			{
				return this._migrationProfile;
			}
			set
			{
				this._migrationProfile = value;
				this.RaisePropertyChangedEvent("MigrationProfile");
			}
		}

		public IArchiveJobRunner Runner
		{
			get
			{
				return this._runner;
			}
			set
			{
				this._runner = value;
				this.RaisePropertyChangedEvent("Runner");
			}
		}

		/// <summary>
		/// Derived from Type alone; the coordinator also forces simulation in demo mode, which this
		/// property does not reflect.
		/// </summary>
		public bool SimulationMode
		{
			get
			{
				return this._type == JobType.MigrationSimulate;
			}
		}

		public int StartDocID
		{
			get
			{
				return this._startDocID;
			}
			set
			{
				this._startDocID = value;
				this.RaisePropertyChangedEvent("StartDocID");
			}
		}

		public JobStatus Status
		{
			get
			{
				return this._status;
			}
			set
			{
				this._status = value;
				this.RaisePropertyChangedEvent("Status");
			}
		}

		public JobType Type
		{
			get
			{
				return this._type;
			}
			set
			{
				this._type = value;
				this.RaisePropertyChangedEvent("Type");
			}
		}

		/// <summary>
		/// Shows the archive name and status, for example "Scans [Paused]"; Archive must be
		/// non-null.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} [{1}]", this._archive.Name, this._status.ToString());
		}

		protected void RaisePropertyChangedEvent(string propName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
