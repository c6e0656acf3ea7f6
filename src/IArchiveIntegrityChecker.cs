using System;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// Darstellung der gemeinsamen Merkmale 
	/// 1. Prozess läuft durch Methode Start() an - und kann mit Cancel 
	/// angehalten werden
	/// 2. Events erlauben die Hauptanwendung darüber zu informieren, wann der Check beendet wurde
	/// oder wann die Anzeige des Fortschritts aktualisiert werden soll
	/// </summary>
	public interface IArchiveIntegrityChecker : IDisposable, IArchiveJobRunner
	{
		/// <summary>
		/// Repeats while the check runs; completion is signalled separately by ProgressFinished
		/// from IArchiveJobRunner.
		/// </summary>
		event EventHandler ProgressChanged;

		#region declarations

		int TimeStarted { get; }
		int DocCount { get; }
		int DocIndex { get; }
		/// <summary>
		/// Count of pages found missing so far, read together with DocIndex of DocCount.
		/// </summary>
		int MissingPageCount { get; }

		#endregion
	}
}
