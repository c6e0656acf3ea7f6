/*
 * Serializable name/value pair whose setters raise PropertyChanged with the changed property's
 * name after storing, so bound editors and lists refresh.
 */
using System;
using System.ComponentModel;

namespace Belveza.ECM.Migration.Common
{
	[Serializable]	
	public class ProfileParameter: INotifyPropertyChanged
	{
		private string _name;
		private string _value;
		
		public string Name 
		{
			get 
			{ 
				return _name; 
			}
			
			set 
			{
				_name = value;
				// Skips raising when nothing is subscribed, which would otherwise throw.
				if(PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("Name"));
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
				if(PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("Value"));
			}
		}

		#region INotifyPropertyChanged Member

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion
	}
}
