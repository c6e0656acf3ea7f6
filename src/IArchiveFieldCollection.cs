/*
 * Declares a list of archive fields that can be looked up by name or position, cloned, and
 * filtered to date fields.
 */
using System.Collections.Generic;
using System.Collections;

namespace Belveza.ECM.Migration.Common
{
	public interface IArchiveFieldCollection : IList
	{
		#region indexers

		/// <summary>
		/// Both indexers return typed fields, and the int indexer hides the object-typed indexer
		/// inherited from IList.
		/// </summary>
		ArchiveFieldBase this[string name] { get; }
		ArchiveFieldBase this[int index] { get; }

		#endregion
		#region methods

		ArchiveFieldBase[] GetDateFields();
		IArchiveFieldCollection Clone();

		#endregion
	}
}
