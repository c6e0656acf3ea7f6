/*
 * Maps key names to ELOObjectKey entries with case-insensitive lookup under the current culture,
 * and can prune itself down to a given set of names.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Belveza.ECM.Migration.Common
{
	public class ELOObjectKeyCollection : Dictionary<string, ELOObjectKey>
	{
		public ELOObjectKeyCollection()
			: base(StringComparer.CurrentCultureIgnoreCase)
		{
		}
		public void Keep(string name)
		{
			Keep( new string[] { name } );
		}
		/// <summary>
		/// Removes every key whose name is not in names, comparing without case; keys {A, b, C}
		/// with Keep("B") leave only b.
		/// </summary>
		public void Keep(string[] names)
		{
			if (this.Keys.Count > 0)
			{
				// The keys are copied first because removing entries while enumerating the
				// dictionary's key collection throws.
				string[] keys = new string[this.Keys.Count];
				this.Keys.CopyTo(keys, 0);
				for (int i = 0; i < keys.Length; i++)
				{
					bool remove = true;
					for (int j = 0; j < names.Length; j++)
					{
						if (string.Compare(names[j], keys[i], true) == 0)
						{
							remove = false;
							break;
						}
					}
					if (remove)
					{
						Remove(keys[i]);
					}
				}
			}
		}
	}
}
