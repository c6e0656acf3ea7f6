/*
 * Declares archive-level enumerations: clip TIFF handling, archive features and field types.
 */
using System;
using System.Xml.Serialization;

namespace Belveza.ECM.Migration.Common
{
	#region enumerations

	public enum ClipTiffHandling
	{
		StopOnImage = 1,
		DiscardImage = 2,
		ReplaceImageWithErrorPage = 3
	}

	/// <summary>
	/// The values are powers of two, so features can be combined bitwise, e.g. Disks | SQLFilter
	/// gives 9.
	/// </summary>
	public enum ArchiveFeatures
	{
		None = 0,
		Disks = 1,
		IntegrityCheck = 2,
		ImageMerging = 4,
		SQLFilter = 8,
		PDFConversion = 16
	}

	public enum ArchiveFieldType
	{
		/// <summary>
		/// The numbers are not in sequence: Auto is 1000, Unknown is -1, and the concrete types run
		/// from 0 to 7.
		/// </summary>
		Auto = 1000,
		Unknown = -1,
		Text20 = 0,
		Text40 = 1,
		Date = 2,
		Numeric = 3,
		Memo = 4,
		Text = 5,
		Decimal = 6,
		Integer = 7
	}

	#endregion
}
