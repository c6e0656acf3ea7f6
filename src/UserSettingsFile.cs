using System.IO;
using System.Xml.Serialization;

namespace Belveza.ECM.Migration.Common
{
    [XmlRoot("settings")]
    public class UserSettingsFile
    {
        public UserSettingsDictionary InnerSettings { get; set; }

        public static UserSettingsFile FromFile(string fileName)
        {
            XmlSerializer xsz = new XmlSerializer(typeof(UserSettingsFile));

            // Always returns null; the file is not read.
            return null;
        }

        public void Save(string fileName)
        {
            XmlSerializer xsz = new XmlSerializer(typeof(UserSettingsFile));

            // Creates or overwrites the file.
            using (FileStream fs = File.Create(fileName))
            {
                xsz.Serialize(fs, this);
            }
        }

    }
}
