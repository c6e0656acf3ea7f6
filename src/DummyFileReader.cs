using System.IO;

namespace Belveza.ECM.Migration.Common {

    /// <summary>
    /// Utility class that return read-only streams to embedded dummy files (fits
    /// nicely with document processor)
    /// </summary>
    public static class DummyFileReader {

        /// <summary>
        /// Gets or reads the embedded stream 
        /// </summary>
        /// <param name="extension">file extension with leading dot (.txt i.e.)</param>
        /// <returns>a stream if matching file is found, NULL otherwise</returns>
        public static Stream GetStream(string extension) {
            string name = null;

            // Lower-cased before matching, so ".TXT" finds DummyFile.txt. A null extension throws
            // here.
            extension = extension.ToLower();
            foreach (string file_name in _names) {
                // An exact match ends the search. DummyFile.txt is kept only as a fallback, and a
                // later exact match still replaces it.
                if (file_name.EndsWith("DummyFile" + extension)) {
                    name = file_name;
                    break;

                } else if (file_name.EndsWith("DummyFile.txt")) {
                    name = file_name;
                }
            }
            
            // Return the embedded stream
            return typeof(DummyFileReader).Assembly.GetManifestResourceStream(name);
        }
        
        static DummyFileReader() {
            // Resource names are read once, when the class is first used.
            _names = typeof(DummyFileReader).Assembly.GetManifestResourceNames();
        }

        private static string[] _names;
    }
}
