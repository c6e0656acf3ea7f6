/*
 * Declares an archive explorer that loads archives, lists their names, returns one by name and
 * exposes its configuration.
 */
namespace Belveza.ECM.Migration.Common
{
	public interface IArchiveExplorer
	{
		#region methods

		string[] GetArcNames();
		void Load();

		#endregion

		ArchiveExplorerConfigBase Config { get; }

		ArchiveBase GetArc(string arcName);
	}
}
