/*
 * Holds one document's migration data: source and destination archive names, IDs and GUIDs, a page
 * range, a unique ID, a creation time and the file names found invalid. It is a plain property bag
 * with no logic. Its string fields start empty rather than null and the invalid-name collection
 * starts empty, so readers see null only if a caller assigns one.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Specialized;


namespace Belveza.ECM.Migration.Common
{
    [Obsolete]
    public class MigrationDocumentRecord
    {
        private string m_archiveSource = "";
            /// <summary>
            /// name of backup archive
            /// </summary>
        public string ArchiveSource {
            get { return this.m_archiveSource; }
            set { this.m_archiveSource = value; }
        }

        private string m_archiveDest = "";
        public string ArchiveDest
        {
            get { return this.m_archiveDest; }
            set { this.m_archiveDest = value; }
        }

        /// <summary>
        /// Set to the local time at construction unless it is assigned later.
        /// </summary>
        private DateTime m_dateCreated = DateTime.Now;
        public DateTime DateCreated {
            get { return this.m_dateCreated; }
            set { this.m_dateCreated = value; }
        }

        /// <summary>
        /// Integer fields default to 0, so an unset source ID, start page or end page reads as 0.
        /// </summary>
        private int m_docSrcID;
        public int DocSrcID {
            get { return this.m_docSrcID; }
            set { this.m_docSrcID = value; }
        }

        private string m_docDstID = string.Empty;
        public string DocDstID
        {
            get { return this.m_docDstID; }
            set { this.m_docDstID = value; }
        }

        private string m_docSourceGUID = "";
        public string DocSourceGUID
        {
            get { return this.m_docSourceGUID; }
            set { this.m_docSourceGUID = value; }
        }

        private string m_docDstGUID = "";
        public string DocDstGUID
        {
            get { return this.m_docDstGUID; }
            set { this.m_docDstGUID = value; }
        }

        /// <summary>
        /// Nothing ties EndPage to StartPage; each accepts any int.
        /// </summary>
        private int m_endPage;
        public int EndPage {

            get { return this.m_endPage; }
            set { this.m_endPage = value; }
        }

        /// <summary>
        /// Callers can add names to the shared instance or replace it through the setter.
        /// </summary>
        private StringCollection m_invalidFileNames = new StringCollection();
        public StringCollection InvalidFileNames
        {
            get { return this.m_invalidFileNames; }
            set { this.m_invalidFileNames = value; }
        }

        private int m_startPage;
        public int StartPage {
            get { return this.m_startPage; }
            set { this.m_startPage = value; }
        }

        private string m_uniqueID = "";
        public string UniqueID
        {
            get { return this.m_uniqueID; }
            set { this.m_uniqueID = value; }
        }
    }
}
