using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Belveza.ECM.Migration.Common
{
	[Serializable]
	public abstract class ArchiveFieldBase : IComparable
	{
		#region Private members
		private string _displayName = string.Empty;
		private ArchiveFieldType _fieldType = ArchiveFieldType.Unknown;
		private int _index;
		private bool _isDocumentName;
		private bool _isFileName;
		private bool _isFulltext;
		private bool _isInternal;
		private bool _isNullable = true;
		private bool _isUnique;
		private bool _isLimitedToList;
		private string _name = string.Empty;
		private string _resultPosition = string.Empty;
		private object _value;
		private int _maxLength;
		#endregion


		#region Public methods
		/// <summary>
		/// Deep copy through binary serialization; every referenced type, including whatever Value
		/// holds, must be serializable or Serialize throws.
		/// </summary>
		public ArchiveFieldBase Clone()
		{
			//create a memory stream
			//and serialize myself here.
			BinaryFormatter binf = new BinaryFormatter();

			MemoryStream mem = new MemoryStream();

			binf.Serialize(mem, this);

			//now that we have the object in memory, set the position to 0
			mem.Position = 0;

			//create a new archive field
			ArchiveFieldBase retValue = (ArchiveFieldBase)binf.Deserialize(mem);

			//close the memory
			mem.Close();

			//and return
			return retValue;
			
		}


		/// <summary>
		/// Derives a type from the index only while it is still Unknown, so an explicit FieldType
		/// is never overwritten. Indexes 128 to 246 and negative values leave it Unknown.
		/// </summary>
		private void refreshFieldType()
		{
			//set the field type depending upon the index
			if (_fieldType == ArchiveFieldType.Unknown)
			{
				if (_index >= 0 && _index <= 31)
				{
					_fieldType = ArchiveFieldType.Text20;
				}
				else if (Index >= 32 && Index <= 63)
				{
					_fieldType = ArchiveFieldType.Text40;
				}
				else if (Index >= 64 && Index <= 95)
				{
					_fieldType = ArchiveFieldType.Date;
				}
				else if (Index >= 96 && Index <= 127)
				{
					_fieldType = ArchiveFieldType.Numeric;
				}
                else if (Index >= 247)
                {
                    _fieldType = ArchiveFieldType.Memo;
                }
			}
		}
		#endregion

		public string DisplayName
		{
			get { return _displayName; }
			set { _displayName = value; }
		}


		public ArchiveFieldType FieldType
		{
			get { return _fieldType; }
			set { _fieldType = value; }
		}


		public int Index
		{
			get { return _index; }
			set
			{
				_index = value;

				// Setting Index before FieldType lets the range rule apply; setting FieldType
				// first keeps it.
				refreshFieldType();
			}
		}


		public bool IsDocumentName
		{
			get { return _isDocumentName; }
			set { _isDocumentName = value; }
		}


		public bool IsFileName
		{
			get { return _isFileName; }
			set { _isFileName = value; }
		}


		public bool IsFulltext
		{
			get { return _isFulltext; }
			set { _isFulltext = value; }
		}


		public bool IsInternal
		{
			get { return _isInternal; }
			set { _isInternal = value; }
		}

		/// <summary>
		/// Is this field used for a list with values, f.e. a dropdown
		/// </summary>
		public bool IsLimitedToList
		{
			get { return _isLimitedToList; }
			set { _isLimitedToList = value; }
		}

		public bool IsNullable
		{
			get { return _isNullable; }
			set { _isNullable = value; }
		}


		public bool IsUnique
		{
			get { return _isUnique; }
			set { _isUnique = value; }
		}


		public int MaxLength
		{
			get { return _maxLength; }
			set { _maxLength = value; }
		}


		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}


		public string ResultPosition
		{
			get { return _resultPosition; }
			set { _resultPosition = value; }
		}


		public object Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public override string ToString()
		{
			string retValue = "";

			// Internal fields show in brackets, others in braces, for example "[Id]" and
			// "{Title}".
			if (_isInternal)
				retValue = "[" + _name + "]";
			else
				retValue = "{" + _name + "}";

			return retValue;
		}
		#region IComparable Members

		/// <summary>
		/// Compares the other name against this one, so sorting runs in descending name order.
		/// Non-fields always give -1; an unnamed field sorts after the named ones.
		/// </summary>
		public int CompareTo(object obj)
		{
			int retValue = -1;
			//we are going to always compare this to another archive field owject.

			if (obj is ArchiveFieldBase)
			{
				ArchiveFieldBase archiveField = (ArchiveFieldBase)obj;
				retValue = String.Compare(archiveField.Name, this.Name);
			}

			return retValue;
		}

		#endregion
	}
}
