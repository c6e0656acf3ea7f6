/*
 * Holds the path and prefix lists found for one archive disk; a disk counts as valid once it has
 * at least one path.
 */
using System.Collections.Generic;

namespace Belveza.ECM.Migration.Common
{
	public class ArchiveDisk
	{

		#region constructor
		public ArchiveDisk()
		{
            Paths = new List<string>();
            Prefix = new List<string>();
		}
		#endregion

		#region public members
		public List<string> Paths { get; set; }

		public List<string> Prefix { get; set; }

		public bool IsValid { get { return Paths.Count > 0; } }

        #endregion
	}
}
