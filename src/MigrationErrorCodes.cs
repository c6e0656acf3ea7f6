/*
 * Declares error codes: an obsolete legacy enum and the migration exception codes, numbered from
 * Invalid = 0 upward.
 */
using System;

namespace Belveza.ECM.Migration.Common
{
	#region ErrorCodes

	[Obsolete]
	public enum MigrationErrorCodes
	{
		NoInputFiles = 1
	}

	public enum MigrationExceptionCode
	{
		Invalid = 0,
		MissingPagesException,
		ImagingException,
		BlankFileException,
		ExternalException,
		MissingInputFiles
	}

	#endregion
}
