/*
 * Stateless helpers for forms code: a folder picker and a deep copy through binary serialization.
 * It also offers string functions in the manner of Left, Mid and Right, date and number helpers,
 * and a file-version reader. It ends with an ODBC DSN authentication lookup in the registry and a
 * DataGridView refresh.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.Serialization.Formatters.Binary;

namespace Belveza.ECM.Migration.Common
{
	static public class Utils
	{
		#region public methods
		static public string BrowsePath(string path)
		{
			using ( FolderBrowserDialog fbd = new FolderBrowserDialog() )
			{
				// A missing folder makes the dialog open at this assembly's folder; cancelling
				// returns the input unchanged.
				if ( Directory.Exists(path) )
					fbd.SelectedPath = path;
				else
					fbd.SelectedPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				if ( fbd.ShowDialog() == DialogResult.OK )
					path = fbd.SelectedPath;
			}
			return path;
		}

        static public object CloneObject(object graph) 
        {
            MemoryStream ms = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            // Every object in the graph must be serializable or Serialize throws; the result
            // shares no references with the input.
            formatter.Serialize(ms, graph);

            ms.Position = 0;
            object retVal = formatter.Deserialize(ms);
            ms.Close();

            return retVal;
        }

        public static DateTime DateSerial(int year, int month, int day)
		{
			return new DateTime(year,month,day);
		}

		public static string FormatDate(DateTime dat)
		{
			// Eight digits, year then month then day, with no separators.
			return String.Format("{0:yyyyMMdd}", dat);
		}

		public static string GetFileVersion(string fileName)
		{
			string ret = "";
			if ( File.Exists(fileName) )
			{
				FileVersionInfo version = FileVersionInfo.GetVersionInfo(fileName);
				// Only the major, minor and build parts are used, and a missing file gives an
				// empty string.
				ret = String.Format("{0}.{1}.{2}", version.FileMajorPart, version.FileMinorPart, version.FileBuildPart);
			}
			return ret;
		}

		public static string GetDSNAuthMode(string dsnName)
		{
			string ret = "";
			string keyName = String.Format(@"SOFTWARE\ODBC\ODBC.INI\{0}", dsnName);
			// Machine-wide ODBC entries are checked before per-user ones. A key without
			// Trusted_Connection counts as No and gives "user". Any value other than yes or no
			// leaves the result empty, so the next hive is tried. No key in either hive gives "".
			RegistryKey[] regkeys = new RegistryKey[] {Registry.LocalMachine , Registry.CurrentUser};
			foreach ( RegistryKey regkey in regkeys )
			{
				RegistryKey rk = regkey.OpenSubKey( keyName );
				if ( rk != null )
				{
					switch ( ((String)rk.GetValue("Trusted_Connection", "No")).ToLower() ) 
					{
						case "yes":
							ret = "integrated";
							break;
						case "no":
							ret = "user";
							break;
					}
					rk.Close();
				}
				if ( ret != "" )
					break;
				rk = null;
			}
			return ret;
		}

		public static bool IsNumberType(object val)
		{
			bool ret = false;
			// Only these six types count; long, uint, ushort, sbyte and ulong return false.
			if ( (val is int) || (val is short) || (val is float) || (val is double) || (val is decimal) || (val is byte) )
			{
				ret = true;
			}
			return ret;
		}

		public static bool IsNumeric(string val)
		{
			bool ret = true;
			// Only ASCII digits pass, so signs, points and letters fail; an empty or all-blank
			// string returns true.
			val = val.Trim();
			for ( int i=0; i < val.Length; i++ )
			{
				if ( val[i] < '0' || val[i] > '9' )
				{
					ret = false;
					break;
				}
			}
			return ret;
		}

		public static string Left(string val, int length)
		{
			// A length longer than the string returns the whole string instead of throwing.
			if ( val.Length < length)
			{
				return val;
			}
			return val.Substring(0, length);
		}

		public static string LCase(string val)
		{
			return val.ToLower();
		}

		public static string Mid(string val, int offset, int length)
		{
			// Offset is 1-based: Mid("abcdef", 2, 3) gives "bcd". A length past the end returns
			// the rest, so Mid("abc", 2, 10) gives "bc".
			offset--;
			if ( val.Length < offset)
			{
				return "";
			}
			if ( val.Length < offset+length)
			{
				return val.Substring(offset, val.Length-offset);
			}
			return val.Substring(offset, length);
		}

		public static object NZ(object obj, object def)
		{
			// DBNull is treated like null, so NZ(DBNull.Value, 0) returns 0.
			if ( obj == null || Convert.IsDBNull(obj) )
			{
				return def;
			}
			return obj;
		}

		public static string PadLeft(string val, string paddingChar, int length)
		{
			// Only the first character of paddingChar is used; an empty string throws
			// IndexOutOfRangeException.
			return val.PadLeft(length, paddingChar[0]);
		}

		public static string PadRight(string val, string paddingChar, int length)
		{
			return val.PadRight(length, paddingChar[0]);
		}
	
		public static decimal ParseDecimal(string val)
		{
			// Null or empty input returns decimal.MinValue rather than zero, and a lone "." gives
			// 0. Other text goes to decimal.Parse under the current culture, which throws on
			// invalid input.
			decimal ret = decimal.MinValue;
			if ( val == "." )
			{
				ret = new decimal(0);
			}
			else if ( val != null && val != "" )
			{
				ret = decimal.Parse(val);
			}
			return ret;
		}

		public static void RefreshDataGrid(System.Windows.Forms.DataGridView dgv)
		{
			object dataSource = dgv.DataSource;
			DataGridViewColumn[] cols = new DataGridViewColumn[dgv.Columns.Count];
			int i=0;
			foreach ( DataGridViewColumn col in dgv.Columns )
			{
				cols[i++] = col;
			}
			// Detaching the source and re-adding the same column objects makes the grid rebind
			// while keeping its configured columns.
			dgv.DataSource = null;
			dgv.Columns.Clear();
			dgv.Columns.AddRange(cols);
			dgv.DataSource = dataSource;
		}

		public static string Right(string val, int length)
		{
			if ( val.Length < length )
			{
				return val;
			}
			// Right("abcdef", 2) gives "ef"; a longer length returns the whole string.
			return val.Substring(val.Length-length);
		}

		public static string Trim(string val)
		{
			return val.Trim();
		}

		public static string UCase(string val)
		{
			return val.ToUpper();
		}
		#endregion public methods
	}
}
