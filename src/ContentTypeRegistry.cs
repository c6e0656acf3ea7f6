using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Belveza.ECM.Migration.Common {

    /// <summary>
    /// Resolves file extensions from MIME types
    /// </summary>
    public static class ContentTypeRegistry {

        /// <summary>
        /// Transforms a mime type into a known file extension
        /// </summary>
        /// <param name="contentType">MIME type</param>
        /// <returns>known file extension whose with the mime type specified or null if none found</returns>
        /// <remarks>
        /// Source extensions are read from resources MIME file i.e. ContentTypeRegistry/Resources/MIMEMappings.xml
        /// </remarks>
        public static string GetExtension(string contentType) {
            // Stays null when no mapping matches, and that null is what the method returns.
            string extension = null;

            // The mapping file is parsed from the embedded resource on the first call and reused
            // by every later call.
            if (m_mappingFile == null) {
                // The resource name is built from this class's namespace, so it must follow any
                // change to that namespace.
                var resourceFile = typeof(ContentTypeRegistry).Namespace + ".Resources.MIMEMappings.xml";
                using (var stm = typeof(ContentTypeRegistry).Assembly.GetManifestResourceStream(resourceFile)) {
                    m_mappingFile = MIMEMappingFile.FromStream(stm);
                }
            }
            // The comparison ignores case, so "Image/TIFF" matches "image/tiff". Only the first
            // match in file order is used; later entries for the same type are ignored.
            foreach (var map in m_mappingFile.MIMEMappings.Where(x => string.Compare(x.MIMEType, contentType, true) == 0)) {
                extension = map.Extension;
                break;
            }
            // Make sure extension starts with a dot
            if (!string.IsNullOrEmpty(extension) && !extension.StartsWith(".")) {
                // Example: a mapping of "tif" is returned as ".tif", while ".tif" is left
                // unchanged.
                extension = "." + extension;
            }
            return extension;
        }

        /// <summary>
        /// Maps a mime description 
        /// </summary>
        [XmlRoot("mime-mapping-file")]
        public class MIMEMappingFile {
            /// <summary>
            /// Collection of known mappings
            /// </summary>
            [XmlElement("mime-mapping")]
            public MIMEMapping[] MIMEMappings { get; set; }

            /// <summary>
            /// Load MIME mapping file from stream
            /// </summary>
            /// <param name="stm">XML file stream</param>
            /// <returns>MIMEMappingFile instance</returns>
            public static MIMEMappingFile FromStream(Stream stm) {
                // The XML root must be mime-mapping-file, with repeated mime-mapping children that
                // each hold extension and mime-type.
                var serializer = new XmlSerializer(typeof(MIMEMappingFile));
                return (MIMEMappingFile)serializer.Deserialize(stm);
            }

            /// <summary>
            /// Load MIME mapping file from local file
            /// </summary>
            /// <param name="fileName">mapping file path</param>
            /// <returns>MIMEMappingFile instance</returns>
            public static MIMEMappingFile FromFile(string fileName) {
                // The file is closed when deserialization ends, even if it throws.
                using (var stm = File.OpenRead(fileName)) {
                    return FromStream(stm);
                }
            }
        }

        /// <summary>
        /// Maps a file extension to a mime-type
        /// </summary>
        public class MIMEMapping {
            /// <summary>
            /// File extension
            /// </summary>
            [XmlElement("extension")]
            public string Extension { get; set; }

            /// <summary>
            /// Mime type
            /// </summary>
            [XmlElement("mime-type")]
            public string MIMEType { get; set; }
        }
        
        /// <summary>
        /// Shared by all callers. It is null until the first GetExtension call.
        /// </summary>
        private static MIMEMappingFile m_mappingFile;
    }
}
