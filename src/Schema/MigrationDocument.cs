/*
 * XPO-persisted tracking rows for one document migrated from a source repository to a destination
 * repository. Each row holds source and destination ids, page range, status, error text, checksum,
 * target names and measured conversion time. Invalid file names hang off it through the
 * InvalidFiles association. StartTime and StopTime measure elapsed milliseconds into
 * TimeForConversion, and OnSaving stops any running measurement so that the time up to the save is
 * recorded. SyncInvalidFiles brings the stored InvalidFile rows into line with a list of names
 * from the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;

namespace Belveza.ECM.Migration.Common.Schema
{
    public class MigrationDocument : XPObject
    {
        /// <summary>
        /// The default is local time at construction, which a caller can overwrite through
        /// DateCreated.
        /// </summary>
        private DateTime _dateCreated = DateTime.Now;

        MigrationRepository _repositorySource;
        MigrationRepository _repositoryDest;
        string _docSourceID;
        string _docDestID;
        int? _startPage;
        int? _endPage;
        MigrationStatus _status;
        string _errorText;
        long? _timeForConversion;
        string _md5CheckSum;
        string _targetFileName;
        string _targetLibName;

        /// <summary>
        /// Held only in memory: it has no property, so XPO does not store it.
        /// </summary>
        System.Diagnostics.Stopwatch _stopwatch;

        [Association("MigrationDocument-InvalidFile")]
        public XPCollection<InvalidFile> InvalidFiles
        {
            get { return GetCollection<InvalidFile>("InvalidFiles"); }
        }

        public MigrationDocument(DevExpress.Xpo.Session session)
            : base(session)
        {
        }

        public DateTime DateCreated
        {
            get { return _dateCreated; }
            set { _dateCreated = value; RaisePropertyChangedEvent("DateCreated"); }
        }

        [Indexed]
        public string DocDestID
        {
            get { return _docDestID; }
            set { _docDestID = value; RaisePropertyChangedEvent("DocDestID"); }
        }

        [Indexed]
        public string DocSourceID
        {
            get { return _docSourceID; }
            set { _docSourceID = value; RaisePropertyChangedEvent("DocSourceID"); }
        }

        public int? EndPage
        {
            get { return _endPage; }
            set { _endPage = value; RaisePropertyChangedEvent("EndPage"); }
        }        

        [Size(50)]
        public string MD5CheckSum
        {
            get { return _md5CheckSum; }
            set { _md5CheckSum = value; RaisePropertyChangedEvent("MD5CheckSum"); }
        }

        /// <summary>
        /// Size -1 gives the column unlimited length, so long error messages are not cut off.
        /// </summary>
        [Size(-1)]
        public string ErrorText
        {
            get { return _errorText; }
            set { _errorText = value; RaisePropertyChangedEvent("ErrorText"); }
        }

        /// <summary>
        /// Stored names are compared in lower case against coll, so coll is expected in lower case.
        /// For example, stored {"a.pdf","b.pdf"} and coll {"b.pdf","c.pdf"} delete a.pdf, keep
        /// b.pdf and create c.pdf. The caller's collection is changed in place and ends up holding
        /// only the names that were added. Remove drops one occurrence, so a name listed twice in
        /// coll yields a new duplicate row.
        /// </summary>
        public void SyncInvalidFiles(StringCollection coll)
        {
            // Runs over a copy, because deleting a file takes it out of the collection.
            foreach(InvalidFile file in this.InvalidFiles.ToList())
            {
                if(coll.Contains(file.FileName.ToLower()))
                {
                    coll.Remove(file.FileName.ToLower());
                }
                else
                {
                    file.Delete();
                }
            }

            // Whatever is left in coll had no stored match, so each remaining name becomes a new
            // InvalidFile linked to this document.
            foreach (string filename in coll)
            {
                InvalidFile file = new InvalidFile(this.Session);
                file.FileName = filename;
                file.Document = this;
                this.InvalidFiles.Add(file);
                file.Save();
            }
        }

        [Indexed]
        public MigrationRepository RepositorySource
        {
            get { return _repositorySource; }
            set { _repositorySource = value; RaisePropertyChangedEvent("RepositorySource"); }
        }

        [Indexed]
        public MigrationRepository RepositoryDest
        {
            get { return _repositoryDest; }
            set { _repositoryDest = value; RaisePropertyChangedEvent("RepositoryDest"); }
        }

        /// <summary>
        /// Builds the composite index IdxSrcArcPages over StartPage with RepositorySource,
        /// DocSourceID and EndPage, for lookups of a source document's page range.
        /// </summary>
        [Indexed("RepositorySource", "DocSourceID", "EndPage",
            Name = "IdxSrcArcPages"
        )]
        public int? StartPage
        {
            get { return _startPage; }
            set { _startPage = value; RaisePropertyChangedEvent("StartPage"); }
        }        

        [Indexed]
        public MigrationStatus Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChangedEvent("Status"); }
        }

        [Size(255)]
        public string TargetFileName
        {
            get { return _targetFileName; }
            set { _targetFileName = value; RaisePropertyChangedEvent("TargetFileName"); }
        }

        [Size(255)]
        public string TargetLibName
        {
            get { return _targetLibName; }
            set { _targetLibName = value; RaisePropertyChangedEvent("TargetLibName"); }
        }

        [Indexed]
        public long? TimeForConversion
        {
            get { return _timeForConversion; }
            set { _timeForConversion = value; RaisePropertyChangedEvent("TimeForConversion"); }
        }

        public void StartTime()
        {
            // A measurement already running is closed first, so its time is written to
            // TimeForConversion before the restart.
            StopTime();
            _stopwatch = new System.Diagnostics.Stopwatch();
            _stopwatch.Start();
        }
        public void StopTime()
        {
            if (_stopwatch != null)
            {
                _stopwatch.Stop();
                // Stores the elapsed milliseconds in the backing field, so 1.5 seconds becomes
                // 1500.
                _timeForConversion = (int)_stopwatch.ElapsedMilliseconds;
                _stopwatch = null;
            }
        }

        protected override void OnSaving()
        {
            base.OnSaving();
            // Saving ends a running measurement, so StartTime followed by a save records the time
            // up to the save without an explicit StopTime.
            this.StopTime();
        }
    }
}
