/*
 * Declares the export formats and the sort modes, both starting at zero for the default.
 */
namespace Belveza.ECM.Migration.Common
{
	#region enumarations

	public enum ExportFormat
	{
		None = 0,
		XMLFTP4ELO
	}

	public enum ElementSortMode
	{
		Manual = 0,
		Alphabetic,
		DocumentDate,
		InsertDate,
		DocumentDateInverse,
		InsertDateInverse,
		AlphabeticInverse
	}

	#endregion
}
