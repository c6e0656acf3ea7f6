/*
 * Declares a read-only file name shared by the types that implement it.
 */
namespace Belveza.ECM.Migration.Common
{
	#region interface tags

	public interface IFileName
	{
		#region properties

		string FileName { get; }

		#endregion
	}

	#endregion
}
