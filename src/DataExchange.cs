/*
 * Writes each stored object as a pair of files in an export folder: a copy of its content file,
 * plus an XML file that describes it. XMLImportFTP4ELODocument is the XmlSerializer-mapped shape
 * of that XML, with root "document" and metadata written as "key" elements that carry name and
 * value attributes. XMLImportFTP4ELOProvider.StoreDocument fills the shape from an IELOObject,
 * copies the content under a new bracketed upper-case GUID name, and saves the XML beside it with
 * ".xml" appended. The returned GUID string is the link between the two files.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Belveza.ECM.Migration.Common.Schema;
using Belveza.Parsers.Expressions;

namespace Belveza.ECM.Migration.Common
{
    public class XMLImportFTP4ELOMetaKey
    {
        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("value")]
        public string Value { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("document")]
    public class XMLImportFTP4ELODocument
    {
        [System.Xml.Serialization.XmlElement("fulltext")]
        public string FullText { get; set; }
        [System.Xml.Serialization.XmlElement("shortname")]
        public string ShortName { get; set; }
        [System.Xml.Serialization.XmlArray("metadata")]
        [System.Xml.Serialization.XmlArrayItem("key")]
        public System.Collections.Generic.List<XMLImportFTP4ELOMetaKey> Metadata { get; set; }
        [System.Xml.Serialization.XmlElement("memo")]
        public string Memo { get; set; }
        [System.Xml.Serialization.XmlElement("guid")]
        public string Guid { get; set; }
        [System.Xml.Serialization.XmlElement("docfilename")]
        public string DocFileName { get; set; }
        [System.Xml.Serialization.XmlElement("insertdate")]
        public string InsertDate { get; set; }
        [System.Xml.Serialization.XmlElement("externaldate")]
        public string ExternalDate { get; set; }

        public XMLImportFTP4ELODocument()
        {
            // The list is created here so StoreDocument can add keys without a null check;
            // XmlSerializer also needs this parameterless constructor.
            Metadata = new List<XMLImportFTP4ELOMetaKey>();
        }

        public void Save(string fileName)
        {
            // FileMode.Create truncates any existing file of the same name before the XML is
            // written.
            using (FileStream stm = new FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                Save(stm);
            }
        }

        public void Save(System.IO.Stream stm)
        {
            XmlSerializer ser = new XmlSerializer(typeof(XMLImportFTP4ELODocument));
            ser.Serialize(stm, this);
        }
    }

    public class XMLImportFTP4ELOProvider : IELOStoreProvider
    {
        ConnectionProfile _profile;
        public XMLImportFTP4ELOProvider(ConnectionProfile profile)
        {
            _profile = profile;
        }

        public string StoreDocument(IELOObject eloObject, ExpressionDictionary dic = null)
        {
            XMLImportFTP4ELODocument doc = new XMLImportFTP4ELODocument();
            Guid guid = Guid.NewGuid();
            // Guid.ToString() gives the hyphenated form, so this yields a value such as
            // "(1B4E28BA-2FA1-11D2-883F-0016D3CCA427)", which is used both as the file name stem
            // and as the returned id.
            string bracedGuid = "(" + guid.ToString().ToUpper() + ")";

            doc.ShortName = eloObject.Short;
            doc.Memo = eloObject.Memo;
            // Insert date carries time to the second, for example 20240131235959; the external
            // date keeps only the day; both in the invariant (Gregorian) calendar.
            doc.InsertDate = eloObject.IDate.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
            doc.ExternalDate = eloObject.XDate.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            doc.Guid = bracedGuid;
            doc.FullText = eloObject.FullTextContent;
            
            string extension = null;
            // The extension comes from AltFileName when one is set, but the bytes are still copied
            // from FileName, so the exported file takes the alternate name's extension.
            if (!string.IsNullOrEmpty(eloObject.AltFileName))
            {
                extension = Path.GetExtension(eloObject.AltFileName);
            }
            else
            {
                extension = Path.GetExtension(eloObject.FileName);
            }
            
            // Each entry in the Keys dictionary becomes one metadata key, in the dictionary's
            // enumeration order.
            foreach(ELOObjectKey key in eloObject.Keys.Values)
            {                
                XMLImportFTP4ELOMetaKey metaKey = new XMLImportFTP4ELOMetaKey();
                metaKey.Name = key.Name;
                metaKey.Value = key.Value;
                doc.Metadata.Add(metaKey);
            }

            // With ExportDirectory "C:\out" and extension ".pdf", the content goes to
            // "C:\out\(GUID).pdf" and the XML to "C:\out\(GUID).pdf.xml"; DocFileName holds only
            // "(GUID).pdf".
            string documentFilename = Path.Combine(_profile.ExportDirectory, bracedGuid + extension);
            string metaFilename = documentFilename + ".xml";
            doc.DocFileName = Path.GetFileName(documentFilename);

            // File.Copy does not overwrite, so an existing target throws; the copy runs before the
            // XML is saved, so a failed copy leaves no XML behind.
            File.Copy(eloObject.FileName, documentFilename);
            doc.Save(metaFilename);

            return bracedGuid;
        }
    }
}
