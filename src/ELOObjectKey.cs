using System;
using System.Xml.Serialization;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// An <see cref="ELOObject"/> keyvalue object for managing an object's keyvalues with multiselect setting
	/// </summary>
	public class ELOObjectKey : IELOObjectKey
	{
		/// <summary>
		/// Leaves Name and Value empty, Index 0 and MapField false. Transform relies on this form
		/// with an object initializer.
		/// </summary>
		public ELOObjectKey()
		{
		}

		/// <summary>
		/// MapField stays false with this constructor and must be set separately.
		/// </summary>
		public ELOObjectKey(string name, int index, string value)
		{
			_name = name;
			_index = index;
			_value = value;
		}

		int _index;
		bool _mapField;
		string _name = string.Empty;
		string _value = string.Empty;
        /// <summary>
        /// the key's name
        /// </summary>
        public string Name
		{
			set
			{
                _name = value;
			}
			get
			{
				return _name;
			}
		}
        /// <summary>
        /// the key's index
        /// </summary>
        public int Index
		{
			set
			{
				_index = value;
			}
			get
			{
				return _index;
			}
		}
        /// <summary>
        /// if true, the value will be mapped onto a key in ELO
        /// </summary>
        public bool MapField
		{
			set
			{
				_mapField = value;
			}
			get
			{
				return _mapField;
			}
		}
        /// <summary>
        /// the key's value
        /// </summary>
        public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

	}
}
