/*
 * One file in a work set, holding its path and whether conversion is enabled, serialized as
 * lowercase filename and enableforconversion elements.
 */
using System.Xml.Serialization;

namespace Belveza.ECM.Migration.Common
{
    public class WorkItem
    {
        [XmlElement("filename")]
        public string FileName { get; set; }

        [XmlElement("enableforconversion")]
        public bool EnableForConversion { get; set; }

        public override string ToString()
        {
            return FileName;
        }
    }
}
