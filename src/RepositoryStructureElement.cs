/*
 * One level of a repository structure: a display name plus a sort mode, a keywording flag, an
 * always-new flag, a document-container flag and a condition string. Every setter raises
 * PropertyChanged with the property's name so bound editors refresh. Implicit conversions let an
 * element and its display name stand in for each other. Clone copies all six values into a fresh
 * element.
 */
using System;
using System.ComponentModel;

namespace Belveza.ECM.Migration.Common
{
	[Serializable]
	public class RepositoryStructureElement: INotifyPropertyChanged, ICloneable
	{
		#region Fields

		private string				_displayName	= string.Empty;
		/// <summary>
		/// New elements sort alphabetically and start with an empty name and condition and all
		/// flags false.
		/// </summary>
		private ElementSortMode		_sortMode		= ElementSortMode.Alphabetic;
		private bool				_applyKeywording;
		private bool				_alwaysNew;
		private bool				_documentContainer;
		private string				_condition		= string.Empty;
				 #endregion

		public RepositoryStructureElement()
		{
		}

		public RepositoryStructureElement(string displayName)
		{
			_displayName = displayName;
		}

		/// <summary>
		/// Lets an element be used where a string is expected, yielding DisplayName through
		/// ToString; a null element throws NullReferenceException.
		/// </summary>
		public static implicit operator string(RepositoryStructureElement element) 
		{
			return element.ToString();
		}

		/// <summary>
		/// Lets a plain string be assigned where an element is expected, giving a new element with
		/// that name and default settings.
		/// </summary>
		public static implicit operator RepositoryStructureElement(string selement) 
		{
			return new RepositoryStructureElement(selement);
		}

		#region Properties
		public bool ApplyKeywording 
		{
			get 
			{
				return _applyKeywording;
			}
			set 
			{
				_applyKeywording = value;
				if (this.PropertyChanged != null) 
					PropertyChanged(this, new PropertyChangedEventArgs("ApplyKeywording"));
			}
		}

		public bool AlwaysNew 
		{
			get 
			{
				return _alwaysNew;
			}
			set 
			{
				_alwaysNew = value;
				if (this.PropertyChanged != null) 
					PropertyChanged(this, new PropertyChangedEventArgs("AlwaysNew"));
			}
		}

		public string Condition 
		{
			get 
			{
				return _condition;
			}
			set 
			{
				_condition = value;
				if (this.PropertyChanged != null) 
					PropertyChanged(this, new PropertyChangedEventArgs("Condition"));
			}
		}

		public bool DocumentContainer 
		{
			get 
			{
				return _documentContainer;
			}
			set 
			{
				_documentContainer = value;
				if (this.PropertyChanged != null) 
					PropertyChanged(this, new PropertyChangedEventArgs("DocumentContainer"));
			}
		}

		public string DisplayName 
		{
			get 
			{
				return _displayName;
			}
			set 
			{
				_displayName = value;
				if (this.PropertyChanged != null) 
					PropertyChanged(this, new PropertyChangedEventArgs("DisplayName"));
			}
		}
		public ElementSortMode SortMode 
		{
			get 
			{
				return _sortMode;
			}
			set 
			{
				_sortMode = value;
				if (this.PropertyChanged != null) 
					PropertyChanged(this, new PropertyChangedEventArgs("SortMode"));
			}
		}
		#endregion

		public override string ToString()
		{
			// Returns the raw name, which the implicit string conversion and
			// RepositoryStructure.ToString both rely on.
			return _displayName;
		}

		#region INotifyPropertyChanged Member

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

        #region ICloneable Members

        public object Clone()
        {
            // Values go through the public setters, which raise PropertyChanged, but the new
            // element has no handlers yet; the source's subscribers are not copied.
            RepositoryStructureElement clone = new RepositoryStructureElement();

            clone.ApplyKeywording = this.ApplyKeywording;
            clone.DisplayName = this.DisplayName;
            clone.Condition = this.Condition;
            clone.SortMode = this.SortMode;
            clone.AlwaysNew = this.AlwaysNew;
            clone.DocumentContainer = this.DocumentContainer;
            return clone;
        }

        #endregion
    }
}
