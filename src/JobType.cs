/*
 * Flag values that can combine job kinds, where Invalid (zero) means none is set.
 */
using System;

namespace Belveza.ECM.Migration.Common
{
	[Flags]
	public enum JobType
	{
		Invalid = 0,
		IntegrityCheck = 1,
		Migration = 2,
		MigrationSimulate = 4
	}
}
