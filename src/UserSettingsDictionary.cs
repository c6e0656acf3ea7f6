/*
 * Keeps user settings as string pairs whose keys match regardless of case under the current
 * culture. The pairs are read and written as XML through IXmlSerializable.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Belveza.ECM.Migration.Common
{
    public class UserSettingsDictionary : Dictionary<string, string>, IXmlSerializable
    {
        public UserSettingsDictionary()
            : base(StringComparer.CurrentCultureIgnoreCase)
        {
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// XmlSerializer takes no dictionaries, so each setting is read and written here as a setting
        /// element carrying its name.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            bool isEmpty = reader.IsEmptyElement;
            // An empty wrapper element has no end tag, so IsEmptyElement is read first and
            // ReadEndElement is skipped for it.
            reader.ReadStartElement();
            if (!isEmpty)
            {
                // MoveToContent skips whitespace and comments; the loop stops at the wrapper's end
                // tag.
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    string name = reader.GetAttribute("name");
                    // The indexer overwrites, so a repeated name keeps its last value, and names
                    // differing only in case merge into one entry.
                    this[name] = reader.ReadElementContentAsString();
                }
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (KeyValuePair<string, string> setting in this)
            {
                writer.WriteStartElement("setting");
                writer.WriteAttributeString("name", setting.Key);
                writer.WriteString(setting.Value);
                writer.WriteEndElement();
            }
        }
    }
}
