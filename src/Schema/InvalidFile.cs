/*
 * An XPO-persisted row that records one file name for a MigrationDocument. Document is the
 * single-object side of the "MigrationDocument-InvalidFile" association, whose collection side is
 * MigrationDocument.InvalidFiles.
 */
using System.Web;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;

namespace Belveza.ECM.Migration.Common.Schema
{
    public class InvalidFile : XPObject
    {
        string m_fileName;
        
        MigrationDocument m_document;

        public InvalidFile(DevExpress.Xpo.Session session)
            : base(session)
        {
        }        

        [Association("MigrationDocument-InvalidFile")]
        public MigrationDocument Document
        {
            get
            {
                return m_document;
            }
            set
            {
                SetPropertyValue<MigrationDocument>("Document", ref m_document, value);
                RaisePropertyChangedEvent("Document");
            }
        }
        /// <summary>
        /// Stored names are limited to 400 characters in the database column.
        /// </summary>
        [Size(400)]
        public string FileName
        {
            get
            {
                return m_fileName;
            }
            set
            {
                SetPropertyValue("FileName", ref m_fileName, value);
                RaisePropertyChangedEvent("FileName");
            }
        }
    }
}
