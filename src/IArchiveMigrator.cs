/*
 * Declares the contracts for long-running archive jobs, their lifecycle states, and a callback
 * delegate for menu items. IArchiveJobRunner supplies starting, a settable Cancel flag, disposal
 * and a finish event. IArchiveMigrator builds on it with document counters, error tracking,
 * timings, limits and a simulation switch.
 */
using System;
using CYMEVEL.Migration.Common;

namespace Belveza.ECM.Migration.Common
{
	public delegate void MenuItemCallback();

	public enum JobStatus
	{
		ReadyToGo,
		Initializing,
		Running,
		Paused,
		Queued,
		Finished
	}

	/// <summary>
	/// Jobs are started through Start and can be stopped by setting Cancel.
	/// </summary>
	public interface IArchiveJobRunner : IDisposable
	{
		#region properties and declarations

		bool Cancel { get; set; }
		bool IsDisposed { get; }

		event EventHandler ProgressFinished;

		#endregion
		#region methods

		void Start();

		#endregion
	}

	public interface IArchiveMigrator : IDisposable, IArchiveJobRunner
	{
		#region properties and declarations

		/// <summary>
		/// EndDocID, LastDocID and MaxItems are settable, so callers can bound a run, whereas the
		/// counters and times are read-only.
		/// </summary>
		int EndDocID { get; set; }
		int DocCount { get; }
		int DocIndex { get; }
		int ErrorCount { get; }
		Exception LastError { get; }
		int LastDocID { get; set; }
		string LastFileName { get; }
		int SkippedEntries { get; }
		bool SimulationMode { get; set; }
		int TimeStarted { get; }
		int TimeStopped { get; }
		int TimeSkipped { get; }
		int MaxItems { get; set; }

		event EventHandler ErrorOccured;
		event EventHandler ProgressChanged;

		#endregion
	}
}
