/*
 * Holds an optional start time, an optional maximum runtime and a weekday selection. Each setter
 * stores its value and then raises PropertyChanged with the property's name, so bound views
 * refresh. The event fires even when the new value equals the old one.
 */
using System;

namespace Belveza.ECM.Migration.Common
{
	[Serializable]
	public class MigrationTask: System.ComponentModel.INotifyPropertyChanged
	{
		private Weekdays _weekdays;
		private TimeSpan?  _maxRuntime, _startTime;

		public TimeSpan? MaxRuntime {
			get {
				return _maxRuntime;
			}
			set {
				_maxRuntime = value;
				// The null check matters: raising an event that has no subscribers would throw a
				// NullReferenceException.
				if (this.PropertyChanged != null) 
					PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("MaxRuntime"));
			}
		}

		public TimeSpan? StartTime {
			get {
				return _startTime;
			}
			set {
				_startTime = value;
				if (this.PropertyChanged != null) 
					PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("StartTime"));
			}
		}

		public Weekdays Weekdays {
			get {
				return _weekdays;
			}
			set {
				_weekdays = value;
				if (this.PropertyChanged != null) 
					PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Weekdays"));
			}
		}

		#region INotifyPropertyChanged Member

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		#endregion
	}
}
