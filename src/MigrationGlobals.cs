/*
 * Process-wide delimiter string, changeable at runtime and shared by every caller without locking.
 */
namespace Belveza.ECM.Migration.Common
{
	public static class MigrationGlobals
	{
		private static string _delimiter = "¶";

		public static string Delimiter
		{
			get
			{
				return _delimiter;
			}
			set
			{
				_delimiter = value;
			}
		}
	}
}
