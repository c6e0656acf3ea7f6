/*
 * Runs a fixed set of migration jobs with at most MaxThreadCount runners active at once. StartAll
 * or Start fills free slots with runners for Queued jobs. When a runner raises ProgressFinished,
 * the handler removes it, marks its job Finished or Paused and, unless StopAll was called, fills
 * the freed slot. The active runner list is changed only under _syncRunners.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Belveza.ECM.Migration.Common
{
	public class MigrationJobCoordinator : IDisposable
	{
		private MigrationJob[] _jobs;
		private List<IArchiveJobRunner> _runners = new List<IArchiveJobRunner>();
		private int _maxThreadCount;
		private bool _stopFlag = false;
		private object _syncRunners = new object();

		public MigrationJobCoordinator(MigrationJob[] jobs, int maxThreadCount)
		{
			this._jobs = jobs;
			this._maxThreadCount = maxThreadCount;
		}

		private void createRunners(MigrationJob job)
		{
			lock(_syncRunners)
			{
				// Scanning stops once the active count reaches the limit; a null job means any
				// Queued job, otherwise only the given one.
				for(int i=0; i<_jobs.Length && _runners.Count<_maxThreadCount; i++)
				{
					if( job == null || _jobs[i].Equals(job))
					{
						try
						{
							IArchiveJobRunner runner = null;
							if (_jobs[i].Status == JobStatus.Queued)
							{
								// A paused job reuses its undisposed runner; a missing or disposed
								// runner is rebuilt from the profile, with the referenced profile
								// substituted when one is set.
								if (_jobs[i].Runner == null || _jobs[i].Runner.IsDisposed)
								{
									// Create new runner
									MigrationProfile profile = _jobs[i].MigrationProfile;
									if (profile != null && profile.HasRefProfile())
									{
										profile = profile.GetRefProfile();
									}
									if (_jobs[i].Type == JobType.IntegrityCheck)
									{
										runner = _jobs[i].Archive.GetIntegrityChecker(profile);
									}
									else
									{
										IArchiveMigrator migrator = _jobs[i].Archive.GetMigrator(profile);
										bool isDemoMode = GlobalSettings.IsDemoMode;

										// Either a simulation job or global demo mode switches the
										// migrator into simulation.
										if (_jobs[i].Type == JobType.MigrationSimulate | isDemoMode)
										{
											migrator.SimulationMode = true;
										}
										runner = migrator;
									}
									runner.ProgressFinished += new EventHandler(runner_ProgressFinished);
								}
								else
								{
									runner = _jobs[i].Runner;
								}
							}
							
							if (runner != null)
							{
								_jobs[i].Runner = runner;
								this._jobs[i].Status = JobStatus.Running;
								runner.Start();
								this._runners.Add(runner);
							}
						}
						catch (Exception ex)
						{
							MessageBox.Show("Error while creating migration job executor:\r\n" + ex.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
					}
				}
			}
		}

		private void stopRunners(MigrationJob job)
		{
			lock(_syncRunners)
			{
                // Cancel only requests a stop; the runner stays in the list until its
                // ProgressFinished arrives.
                foreach (IArchiveJobRunner runner in _runners)
				{
					if(job == null || (job.Runner!=null && job.Runner.Equals(runner)))
					{
						runner.Cancel = true;
					}
				}	
			}
		}

		private void runner_ProgressFinished(object sender, EventArgs e)
		{
			IArchiveJobRunner target = (IArchiveJobRunner)sender;
			lock(this._syncRunners)
			{
				this._runners.Remove(target);
				foreach(MigrationJob job in this._jobs)
				{
					if(job.Runner != null && job.Runner.Equals(target))
					{
						// A cancelled runner is kept so a later Start can resume the Paused job; a
						// completed one is disposed.
						if(!target.Cancel)
						{
							job.Status = JobStatus.Finished;
							target.Dispose();
						}
						else
						{
							job.Status = JobStatus.Paused;
						}
						break;
					}
				}	
				// After StopAll the slot stays empty. Calling createRunners here inside the lock
				// works because Monitor locks are reentrant on the same thread.
				if(!this._stopFlag)
				{
					this.createRunners(null);
				}
			}
		}

		public int MaxThreadCount
		{
			get
			{
				return this._maxThreadCount;
			}
			set
			{
				this._maxThreadCount = value;
			}
		}

		public List<IArchiveJobRunner> Runners
		{
			get
			{
				return _runners;
			}
		}

		public MigrationJob[] Jobs
		{
			get
			{
				return this._jobs;
			}
		}

		public void StartAll()
		{
			this._stopFlag = false;
			this.createRunners(null);
		}

		/// <summary>
		/// Forces the job back to Queued so a paused or finished job can run again, still subject
		/// to the thread limit. A running job is left as it is.
		/// </summary>
		public void Start(MigrationJob job)
		{
			if (job.Status == JobStatus.Running)
				return;
			job.Status = JobStatus.Queued;
			this.createRunners(job);
		}

		public void StopAll()
		{
			this._stopFlag = true;
			this.stopRunners(null);
		}

		public void Stop(MigrationJob job)
		{
			this.stopRunners(job);
		}

		public void Dispose()
		{
			foreach(MigrationJob job in this.Jobs)
			{
				if(job.Runner!=null)
				{
					job.Runner.Dispose();
				}
			}
		}
	}
}
