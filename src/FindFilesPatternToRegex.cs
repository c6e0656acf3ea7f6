using System.Text.RegularExpressions;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// Turns a find-files name filter such as *.tif or doc??.pdf into a regular expression.
	/// </summary>
	public static class FindFilesPatternToRegex
	{
		/// <summary>
		/// * stands for any characters, ? for exactly one; the whole name must match, ignoring case as
		/// file names do on Windows.
		/// </summary>
		public static Regex Convert(string pattern)
		{
			string expression = Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".");
			return new Regex("^" + expression + "$", RegexOptions.IgnoreCase);
		}
	}
}
