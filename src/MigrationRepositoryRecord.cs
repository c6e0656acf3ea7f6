/*
 * Plain settable record of four strings, an Id, Name, Type and System, with no behaviour.
 */
using System;

namespace Belveza.ECM.Migration.Common
{
	public class MigrationRepositoryRecord
	{
		public MigrationRepositoryRecord()
		{
		}

		public string Id { get; set; }
		public string Name { get; set; }
		public string Type { get; set; }
		public string System { get; set; }
	}
}
