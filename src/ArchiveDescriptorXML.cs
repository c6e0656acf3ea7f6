/*
 * Loads an archive descriptor from XML whose root element is archive. XmlSerializer maps the
 * arcname, connectionstring, doctablename, schemaname, tablename and imagepath child elements onto
 * the properties below.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Belveza.ECM.Migration.Common
{
	[XmlRoot("archive")]
    public class ArchiveDescriptorXML
    {
		#region public methods
        public static ArchiveDescriptorXML FromStream(Stream stm)
        {
            XmlSerializer ser  =
              new XmlSerializer(typeof(ArchiveDescriptorXML));

            XmlReaderSettings settings = new XmlReaderSettings();
            // A DOCTYPE declaration is skipped instead of processed, and with no resolver no
            // external resources are fetched while reading.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;

            using (XmlReader reader = XmlReader.Create(stm, settings))
            {
                return (ArchiveDescriptorXML)ser.Deserialize(reader);
            }
        }


        /// <summary>
        /// Opens the file read-only, deserializes it, and falls back to the file name for a missing
        /// or empty ArcName; for example, a descriptor at archives/Invoices.xml with no arcname
        /// gets ArcName "Invoices".
        /// </summary>
        public static ArchiveDescriptorXML FromFile(string fileName)
        {
            using (Stream stm = File.OpenRead(fileName))
            {
                ArchiveDescriptorXML descriptor = FromStream(stm); 
                if (string.IsNullOrEmpty(descriptor.ArcName))
                {
                    // Use the filename as name, if name is not defined.
                    descriptor.ArcName = Path.GetFileNameWithoutExtension(fileName);
                }
                return descriptor;
            }
        }
        #endregion

        #region Public members

        [XmlElement("arcname")]
        public string ArcName { get; set; }

        [XmlElement("connectionstring")]
        public string ConnectionString { get; set; }

        [XmlElement("doctablename")]
        public string DocTableName { get; set; }

        [XmlElement("schemaname")]
        public string SchemaName { get; set; }

        [XmlElement("tablename")]
        public string TableName { get; set; }

        /// <summary>
        /// Each repeated imagepath element becomes one array entry.
        /// </summary>
        [XmlElement("imagepath")]
        public string[] ImagePath { get; set; }

        #endregion
    }
}
