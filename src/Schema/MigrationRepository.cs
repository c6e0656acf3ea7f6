/*
 * An XPO-persisted description of a source or destination repository that MigrationDocument rows
 * point to through RepositorySource and RepositoryDest. Besides name, type, external id and Guid,
 * it keeps aggregate figures: document count, error count, total size and conversion time.
 * ToString builds the display label from the name and the type.
 */
using System;
using System.Web;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;

namespace Belveza.ECM.Migration.Common.Schema
{
    public class MigrationRepository : XPObject
    {
        int? _docCount;
        string _externalId;
        /// <summary>
        /// New rows start with Guid.Empty, and Name and Type start as empty strings rather than
        /// null.
        /// </summary>
        Guid _guid = Guid.Empty;
        string _name = string.Empty;
        long? _totalSize;
        long? _timeForConversion;
        int? _errorCount;
        string _type = string.Empty;

        public MigrationRepository(DevExpress.Xpo.Session session)
            : base(session)
        {
        }

        /// <summary>
        /// The aggregate figures are nullable, so a repository row can be stored before any of them
        /// is filled in.
        /// </summary>
        public int? DocCount
        {
            get { return _docCount; }
            set { _docCount = value; RaisePropertyChangedEvent("DocCount"); }
        }

        public int? ErrorCount
        {
            get { return _errorCount; }
            set { _errorCount = value; RaisePropertyChangedEvent("ErrorCount"); }
        }

        public string ExternalId
        {
            get { return _externalId; }
            set { _externalId = value; RaisePropertyChangedEvent("ExternalId"); }
        }

        public Guid Guid
        {
            get { return _guid; }
            set { _guid = value; RaisePropertyChangedEvent("Guid"); }
        }

        /// <summary>
        /// Names are limited to 120 characters in the database column.
        /// </summary>
        [Size(120)]
        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChangedEvent("Name"); }
        }

        public long? TotalSize
        {
            get { return _totalSize; }
            set { _totalSize = value; RaisePropertyChangedEvent("TotalSize"); }
        }

        public long? TimeForConversion
        {
            get { return _timeForConversion; }
            set { _timeForConversion = value; RaisePropertyChangedEvent("TimeForConversion"); }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; RaisePropertyChangedEvent("Type"); }
        }

        /// <summary>
        /// Name "Archive" with Type "ELO" gives "Archive (ELO)"; an empty or null Type gives just
        /// "Archive".
        /// </summary>
        public override string ToString()
        {
            string str = this.Name;
            if (!string.IsNullOrEmpty(this.Type))
            {
                str += string.Format(" ({0})", this.Type);
            }

            return str;
        }
    }
}
