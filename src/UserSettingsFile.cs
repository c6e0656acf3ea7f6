/*
 * Loads and saves the user settings as an XML file with a settings root element. XmlSerializer
 * handles the wrapper, and the dictionary's own IXmlSerializable code writes each entry.
 */
using System.IO;
using System.Xml.Serialization;

namespace Belveza.ECM.Migration.Common
{
    [XmlRoot("settings")]
    public class UserSettingsFile
    {
        public UserSettingsDictionary InnerSettings { get; set; } = new UserSettingsDictionary();

        public static UserSettingsFile FromFile(string fileName)
        {
            XmlSerializer xsz = new XmlSerializer(typeof(UserSettingsFile));

            using (FileStream fs = File.OpenRead(fileName))
            {
                return (UserSettingsFile)xsz.Deserialize(fs);
            }
        }

        public void Save(string fileName)
        {
            XmlSerializer xsz = new XmlSerializer(typeof(UserSettingsFile));

            // File.Create replaces any existing file, so a save writes the whole file fresh.
            using (FileStream fs = File.Create(fileName))
            {
                xsz.Serialize(fs, this);
            }
        }

    }
}
