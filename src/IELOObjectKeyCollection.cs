/*
 * Declares an ordered, name-addressable set of string keyword values that can be pruned by keeping
 * or removing entries.
 */
using System.Collections;
using Belveza.Parsers.Expressions;
using Newtonsoft.Json;

namespace Belveza.ECM.Migration.Common
{
	public interface IELOObjectKeyCollection
	{
		#region methods

		IDictionaryEnumerator GetEnumerator();
		void Clear();
		/// <summary>
		/// Keep and Remove each accept either a single name or a set of entries.
		/// </summary>
		void Keep(string name);
		void Keep(string[] names);
		void Remove(string name);
		void Remove(int index);

		#endregion
		#region indexers

		ICollection Keys { get; }
		/// <summary>
		/// Values can be read or written either by position or by field name, and they are always
		/// strings.
		/// </summary>
		string this[int index] { get; set; }
		string this[string name] { get; set; }

		#endregion
	}
}
