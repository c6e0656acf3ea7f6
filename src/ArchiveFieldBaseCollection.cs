/*
 * List of archive fields with a case-insensitive lookup by name, a filter for date-typed fields
 * and a copy method.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// Encapsulates a generic list of ArchiveFieldBase
	/// </summary>
	[Serializable]
	public class ArchiveFieldBaseCollection : List<ArchiveFieldBase>, IArchiveFieldCollection, IList, ICollection
	{
		#region IArchiveFieldCollection Members

        #region public methods
        /// <summary>
        /// Copies the list, not the fields: both collections hold the same field objects, so a
        /// change to a field through one shows in the other, while adding or removing items does
        /// not.
        /// </summary>
        public IArchiveFieldCollection Clone()
        {
            ArchiveFieldBaseCollection retValue = new ArchiveFieldBaseCollection();

            foreach (ArchiveFieldBase field in this)
            {
                retValue.Add(field);
            }


            return retValue;
        }

		/// <summary>
		/// Returns the Date-typed fields in list order, or an empty array when there are none.
		/// </summary>
		public ArchiveFieldBase[] GetDateFields()
		{
			List<ArchiveFieldBase> retValue = new List<ArchiveFieldBase>();

            foreach (ArchiveFieldBase field in this)
            {
                if (field.FieldType == ArchiveFieldType.Date)
                {
					retValue.Add(field);
                }
            }

			return retValue.ToArray();
		}

        #endregion
		#region public members
        /// <summary>
        /// Overriden collection operator to get a field per name.
        /// </summary>
        public ArchiveFieldBase this[string name]
        {
            // Compares names ignoring case and returns the first match, or null when none matches;
            // for example, ["docdate"] finds a field named DocDate.
            get
            {
                ArchiveFieldBase retValue = null;
                foreach (ArchiveFieldBase field in this)
                {
                    if (string.Compare(field.Name, name, true) == 0)
                    {
                        retValue = field;
                        break;
                    }

                }
                return retValue;
            }
        }
        #endregion
        #endregion
    }
}
