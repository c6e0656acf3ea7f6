/*
 * Models a delimited path as an ordered, bindable list of RepositoryStructureElement levels. A
 * structure is built from a path string with FromArcPath or edited through the indexer and
 * Elements. ReplaceEmptyElements and SplitElements normalize the levels in place, and Clone makes
 * a deep copy. ToString joins the levels back into a path that starts with the delimiter.
 */
using System;
using System.ComponentModel;

namespace Belveza.ECM.Migration.Common
{
	[Serializable]
	public class RepositoryStructure: ICloneable
	{
		public RepositoryStructure()
		{
		}

        public void Clear()
        {
            m_elements.Clear();
        }
		
		#region Properties
		public string DisplayName 
		{
			get 
			{
				return ToString();
			}
		}

		public int ElementCount 
		{
			get 
			{
				return m_elements.Count;
			}
		}

		public BindingList<RepositoryStructureElement> Elements
		{
			get 
			{
				return m_elements;
			}
		}

		public RepositoryStructureElement this[int index] 
		{
			get 
			{
				return m_elements[index];
			}
			set 
			{
				// An index at or past Count appends rather than throws, so setting index 10 on a
				// three-element list adds a fourth element at index 3; a negative index still
				// reaches the list setter and throws.
				if (m_elements.Count > index) 
				{
					m_elements[index] = value;
				} 
				else 
				{
					m_elements.Add(value);
				}
			}
		}
		#endregion

		#region Public Methods
		public void ReplaceEmptyElements(string replacement) 
		{
			for (int index = 0; index < m_elements.Count; index++) 
			{
				// Names made only of whitespace also count as empty and are replaced.
				if (m_elements[index].DisplayName.Trim() == string.Empty) 
				{
					m_elements[index].DisplayName = replacement;
				}
			}
		}

		public void SplitElements(string delimiter) 
		{
			for (int i = 0; i < m_elements.Count; i++) 
			{
				if (m_elements[i].DisplayName.Contains(delimiter)) 
				{
					// Empty pieces are dropped, so "A//B" split on "/" gives A and B. The loop
					// then steps onto the inserted pieces, which no longer contain the delimiter.
					string[] replacements = m_elements[i].DisplayName.Split(new string[] {delimiter}, System.StringSplitOptions.RemoveEmptyEntries);
					m_elements[i].DisplayName = replacements[0];
					for (int j = 1; j < replacements.Length; j++) 
					{
						RepositoryStructureElement newStructureElement = new RepositoryStructureElement(replacements[j]);
						// Only SortMode is carried over; the new levels keep default keywording,
						// condition and flags. For example, "A/B/C" becomes A plus new levels B
						// and C at i+1 and i+2.
						newStructureElement.SortMode = m_elements[i].SortMode;
						m_elements.Insert(i + j, newStructureElement);
					}
				}
			}
		}
		#endregion

		#region Overridden Methods

		public override string ToString()
		{
            // Uses the shared default delimiter; DisplayName shows this same text.
            return ToString(MigrationGlobals.Delimiter);
		}

        public string ToString(string delimChar)
        {
            string[] names = new string[this.ElementCount];
            for (int i = 0; i < m_elements.Count; i++)
            {
                // The implicit string conversion of RepositoryStructureElement yields its
                // DisplayName.
                names[i] = m_elements[i];
            }
            // The delimiter is also put in front, so levels A and B with "/" give "/A/B", and an
            // empty structure gives just "/".
            return delimChar + string.Join(delimChar, names);
        }

        #endregion
		private BindingList<RepositoryStructureElement> m_elements = new BindingList<RepositoryStructureElement>();

        #region ICloneable Members

        public object Clone()
        {
            RepositoryStructure clone = new RepositoryStructure();

            foreach (RepositoryStructureElement el in this.Elements)
            {
                // Each element is cloned too, so editing the copy's levels leaves the original
                // untouched.
                clone.Elements.Add((RepositoryStructureElement)el.Clone());
            }
            return clone;
        }

        #endregion

        public static RepositoryStructure FromArcPath(string arcPath)
        {
            RepositoryStructure rs = new RepositoryStructure();
            // The first character of arcPath is the delimiter, so "/A/B" yields three levels: an
            // empty one, then A and B. An empty string throws on arcPath[0].
            foreach (string element in arcPath.Split(arcPath[0]))
            {
                RepositoryStructureElement rse = new RepositoryStructureElement();
                rse.DisplayName = element;
                rse.ApplyKeywording = false;
                rs.Elements.Add(rse);
            }
            return rs;
        }
	}
}
