/*
 * An XPO-persisted tracking row for one version of a MigrationDocument, with its own source and
 * destination version ids, status, error text and measured conversion time. ParentDocument is a
 * plain reference, not an association with a collection side. StartTime and StopTime work as on
 * MigrationDocument. This class has no OnSaving override, so a running measurement is recorded
 * only when StopTime is called before the save.
 */
using System.Web;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;

namespace Belveza.ECM.Migration.Common.Schema
{
    public class MigrationDocumentVersion : XPObject
    {
        MigrationDocument _parentDocument;
        string _errorText;
        MigrationStatus _status;
        string _docVersionSourceID;
        string _docVersionDestID;
        long? _timeForConversion;

        /// <summary>
        /// Held only in memory, because no property exposes it to XPO.
        /// </summary>
        System.Diagnostics.Stopwatch _stopwatch;

        public MigrationDocumentVersion(DevExpress.Xpo.Session session)
            : base(session)
        {
        }

        [Indexed]
        public string DocVersionDestID
        {
            get { return _docVersionDestID; }
            set { _docVersionDestID = value; RaisePropertyChangedEvent("DocVersionDestID"); }
        }

        [Indexed]
        public string DocVersionSourceID
        {
            get { return _docVersionSourceID; }
            set { _docVersionSourceID = value; RaisePropertyChangedEvent("DocVersionSourceID"); }
        }

        /// <summary>
        /// Unlimited length, as for the document's error text.
        /// </summary>
        [Size(-1)]
        public string ErrorText
        {
            get { return _errorText; }
            set { _errorText = value; RaisePropertyChangedEvent("ErrorText"); }
        }

        public MigrationDocument ParentDocument
        {
            get { return _parentDocument; }
            set { _parentDocument = value; RaisePropertyChangedEvent("ParentDocument"); }
        }

        [Indexed]
        public MigrationStatus Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChangedEvent("Status"); }
        }

        [Indexed]
        public long? TimeForConversion
        {
            get { return _timeForConversion; }
            set { _timeForConversion = value; RaisePropertyChangedEvent("TimeForConversion"); }
        }

        public void StartTime()
        {
            // Any running measurement is recorded before the stopwatch is replaced.
            StopTime();
            _stopwatch = new System.Diagnostics.Stopwatch();
            _stopwatch.Start();
        }
        public void StopTime()
        {
            if (_stopwatch != null)
            {
                _stopwatch.Stop();
                // Stores the elapsed milliseconds in the backing field, so a 250 ms conversion
                // stores 250.
                _timeForConversion = (int)_stopwatch.ElapsedMilliseconds;
                _stopwatch = null;
            }
        }
    }
}
