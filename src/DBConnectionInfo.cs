/*
 * Carries the settings for reaching a database: a connection string or a file name, plus an
 * optional schema, user name and password. XML serialization writes these under lower-case element
 * names.
 */
using System;
using System.Xml.Serialization;

namespace Belveza.ECM.Migration.Common
{
    [Serializable()]
    public class DBConnectionInfo
    {
        public DBConnectionInfo()
        {
            // just for backwards compatibility, if no data base path is set
            FileName = "migrationdatabase.mdb";
        }

        [XmlElement("connectionstring")]
        public string ConnectionString
        {
            get;
            set;
        }

        [XmlElement("filename")]
        public string FileName
        {
            get;
            set;
        }

        [XmlElement("schema")]
        public string Schema
        {
            get;
            set;
        }

        [XmlElement("username")]
        public string UserName
        {
            get;
            set;
        }

        [XmlElement("password")]
        public string Password
        {
            get;
            set;
        }

        /// <summary>
        /// Creates a deep clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            object copy = null;
            // MemberwiseClone copies each property value into a new instance. Every property is a
            // string, so reassigning one on the copy leaves the original unchanged.
            copy = this.MemberwiseClone();

            return copy;
        }
    }
}
