/*
 * Bindable list of database profiles with two lookups, by Guid and by name; each is a linear scan
 * that returns the first match or null.
 */
using System;
using System.ComponentModel;

namespace Belveza.ECM.Migration.Common
{
	[Serializable]
	public class MigrationDbProfileCollection : BindingList<MigrationDbProfile>
	{
		public MigrationDbProfile this[Guid id]
		{
			get
			{
				MigrationDbProfile result = null;
				foreach (MigrationDbProfile dbp in this)
				{
					if (dbp.ID.CompareTo(id) == 0)
					{
						result = dbp;
						break;
					}
				}
				return result;
			}
		}

		public MigrationDbProfile FindByName(string profileName)
		{
			MigrationDbProfile profile = null;
			foreach (MigrationDbProfile p in this)
			{
				// Ignores case, so "Prod" finds a profile named "PROD".
				if (string.Compare(p.Name, profileName, true) == 0)
				{
					profile = p;
					break;
				}
			}
			return profile;
		}
	}
}
