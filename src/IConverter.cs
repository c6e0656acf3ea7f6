/*
 * Declares a converter between file formats that works either on file paths or on streams.
 */
using System.IO ;

namespace Belveza.ECM.Migration.Common
{
	#region interface definitions

	public interface IConverter
	{
		/// <summary>
		/// The extension arguments name the source and target formats separately from the paths or
		/// streams.
		/// </summary>
		void ConvertFromFile(string srcFileName, string targetFileName, string sourceExtension, string targetExtension);
		void ConvertFromStream(Stream src, Stream dst, string sourceExtension, string targetExtension);
	}

	#endregion
}
