/*
 * An archive that offers no integrity check and whose migrator only logs a start entry.
 * GetIntegrityChecker returns null, so callers must handle a missing checker.
 */
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Belveza.ECM.Migration.Common;
using System.Data.SqlClient;
using System.Data.Common;
using System.Windows.Forms;

namespace Belveza.ECM.Migration.Common
{
	public class FakeArchive : ArchiveBase
	{
		public override IArchiveIntegrityChecker GetIntegrityChecker(MigrationProfile profile)
		{
			return null;
		}

		public override IArchiveMigrator GetMigrator(MigrationProfile profile)
		{
			// Each call builds a new migrator bound to this archive.
			return new FakeArchiveMigrator(this);
		}
	}

}
