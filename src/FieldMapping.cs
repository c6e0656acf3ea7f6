/*
 * Pairs a target key name with a value expression, together with a map flag and a field type, and
 * raises PropertyChanged from each setter so that bound editors refresh.
 * ExpressionParser2.Transform evaluates Value, writes the result under TargetName and carries
 * MapField onto the key it creates.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Belveza.ECM.Migration.Common
{
	//field/value pair
	/// <summary>
	/// A class to manage mapping of fields/values
	/// </summary>
	[Serializable()]
	public class FieldMapping : INotifyPropertyChanged
	{
		private bool _mapField;
		string _targetName = string.Empty;
		string _value = string.Empty;
		/// <summary>
		/// Defaults to Text; Transform does not read this property.
		/// </summary>
		private ArchiveFieldType _type = ArchiveFieldType.Text;

		public bool MapField
		{
			get
			{
				return _mapField;
			}
			set
			{
				// The event fires on every assignment, even when the value is unchanged; the null
				// check skips raising it when nothing is subscribed.
				_mapField = value;
				if (PropertyChanged != null)
				{
                    PropertyChanged(this, new PropertyChangedEventArgs("MapField"));
				}
			}
		}
		public string TargetName
		{
			get
			{
				return _targetName;
			}
			set
			{
				_targetName = value;
				if (PropertyChanged != null)
				{
                    PropertyChanged(this, new PropertyChangedEventArgs("TargetName"));
				}
			}
		}
		public ArchiveFieldType Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
				if (PropertyChanged != null)
				{
                    PropertyChanged(this, new PropertyChangedEventArgs("Type"));
				}
			}
		}
		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				if (PropertyChanged != null)
				{
                    PropertyChanged(this, new PropertyChangedEventArgs("Value"));
				}
			}
		}
		public override string ToString()
		{
			// Gives a display form such as "Title:=X" for TargetName Title and Value X.
			return TargetName + ":=" + Value;
		}
		#region INotifyPropertyChanged Members

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		#endregion
	}
}
