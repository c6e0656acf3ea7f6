/*
 * Declares archive states from none or unknown, through integrity check results, to partial or
 * full migration.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using CYMEVEL.Migration.Common;

namespace Belveza.ECM.Migration.Common
{
	#region enumerations

	public enum ArchiveStatus
	{
		None = 0,
		Unknown = 1,
		IntegrityPassed = 2,
		IntegrityFailed = 3,
		PartiallyMigrated = 4,
		FullyMigrated = 5
	}

	#endregion
}
