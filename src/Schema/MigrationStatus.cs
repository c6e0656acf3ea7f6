/*
 * Declares the per-item migration outcome, with None as zero.
 */
namespace Belveza.ECM.Migration.Common.Schema
{
	public enum MigrationStatus
	{
		None = 0,
		Imported,
		Error,
		IntegrityError
	}
}
