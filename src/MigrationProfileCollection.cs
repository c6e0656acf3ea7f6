/*
 * Bindable list of migration profiles that keeps each member's Parent pointing at the list: the
 * link is set when items are added or inserted and cleared when they are removed, replaced or
 * cleared. Lookups by Guid and by unique identifier return the first match or null.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Belveza.ECM.Migration.Common
{
	public class MigrationProfileCollection : BindingList<MigrationProfile>
	{
		protected override object AddNewCore()
		{
			object o = base.AddNewCore();
			if (o is MigrationProfile)
			{
				// Add callback to collection
				((MigrationProfile)o).Parent = this;
			}
			return o;
		}

		protected override void InsertItem(int index, MigrationProfile item)
		{
			base.InsertItem(index, item);
			item.Parent = this;
		}

		protected override void RemoveItem(int index)
		{
			this[index].Parent = null;
			base.RemoveItem (index);
		}

		protected override void SetItem(int index, MigrationProfile item)
		{
			// The outgoing item loses its parent before the new item takes its slot.
			this[index].Parent = null;
			base.SetItem(index, item);
			item.Parent = this;
		}

		protected override void ClearItems()
		{
			// Parents are cleared while the items are still present, because base.ClearItems
			// empties the list.
			foreach (MigrationProfile profile in this)
			{
				profile.Parent = null;
			}
			base.ClearItems();
		}

		public MigrationProfile this[Guid id]
		{
			get
			{
                return this.FirstOrDefault(i => i.ID.CompareTo(id) == 0);
			}
		}

		public MigrationProfile this[string uniqueIdentifier]
		{
			get
			{
				MigrationProfile result = null;
				foreach(MigrationProfile mp in this)
				{
					// Comparison is case-sensitive and uses the current culture.
					if(mp.UniqueIdentifier.CompareTo(uniqueIdentifier)==0)
					{
						result = mp;
						break;
					}
				}
				return result;
			}
		}
	}
}
