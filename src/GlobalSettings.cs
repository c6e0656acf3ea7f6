/*
 * Process-wide store for user settings, held in memory and written back to a settings file
 * whenever a file name has been given, plus a demo-mode flag.
 */
using System.IO;

namespace Belveza.ECM.Migration.Common
{
	public static class GlobalSettings
	{
		private static UserSettingsFile _userSettings = new UserSettingsFile();
		private static string _userSettingsFileName = null;

		public static bool IsDemoMode { get; set; }

		public static string UserSettingsFileName
		{
			get
			{
				return _userSettingsFileName;
			}
			set
			{
				_userSettingsFileName = value;
				// A missing file leaves the current settings in place, and the next SetUserSetting
				// writes them to this path.
				if( !string.IsNullOrEmpty(value) && File.Exists(value) )
				{
					_userSettings = UserSettingsFile.FromFile(value);
				}
			}
		}


		public static void SetUserSetting(string name, string val)
		{
			if( _userSettings.InnerSettings.ContainsKey(name) )
			{
				_userSettings.InnerSettings[name] = val;
			}
			else
			{
				_userSettings.InnerSettings.Add(name, val);
			}
			// Every change is saved at once; without a file name the change stays in memory only.
			if( ! string.IsNullOrEmpty(UserSettingsFileName) )
			{
				_userSettings.Save(UserSettingsFileName);
			}
		}

		public static string GetUserSetting(string name, string def)
		{
			if( _userSettings.InnerSettings.ContainsKey(name) )
			{
				return _userSettings.InnerSettings[name];
			}
			// def is returned only when the name is absent; a stored empty value is returned as it
			// is.
			return def;
		}
	}
}
