/*
 * Reports pages that are missing from documents. Each MissingPageEntry fixes a document ID, a page
 * number and an assumed file-name part at construction. MissingPageEntryCollection gathers entries
 * in a bindable list and turns them back into an array. MissingPagesException copies a given array
 * into its own collection and states the count in its message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Belveza.ECM.Migration.Common
{
    public class MissingPageEntry
    {
        private int _documentID;
        private int _pageNumber;
        private string _assumedFileNamePart = string.Empty;

        public MissingPageEntry(string assumedFileNamePart, int documentID, int pageNumber)
        {
            _assumedFileNamePart = assumedFileNamePart;
            _documentID = documentID;
            _pageNumber = pageNumber;
        }

        public string AssumedFileNamePart
        {
            get
            {
                return _assumedFileNamePart;
            }
        }

        public int DocumentID
        {
            get
            {
                return _documentID;
            }
        }

        public int PageNumber
        {
            get 
            { 
                return _pageNumber; 
            }
        }

        public override string ToString()
        {
 	         // The file-name part is labelled CalculatedPath here, so document 7, page 3 reads
 	         // "DocumentID:=7, PageNumber:=3, CalculatedPath:=" followed by that part.
 	         return string.Format("DocumentID:={0}, PageNumber:={1}, CalculatedPath:={2}",_documentID, _pageNumber, _assumedFileNamePart);
        }
    }

    public class MissingPageEntryCollection: BindingList<MissingPageEntry>
    {
        public void AddRange(MissingPageEntry[] entries) {
            // A null array is ignored, so AddRange(null) leaves the collection unchanged.
            if (entries == null)
                return;
            foreach (MissingPageEntry entry in entries)
                this.Add(entry);
        }

        public MissingPageEntry[] ToArray()
        {
            // The array is sized to the current count and filled by CopyTo, so it is a snapshot
            // that later additions do not reach.
            MissingPageEntry[] result = new MissingPageEntry[this.Count];
            this.CopyTo(result, 0);
            return result;
        }
    }

    public class MissingPagesException : System.Exception
    {
        private MissingPageEntryCollection _missingPages = new MissingPageEntryCollection();

        /// <summary>
        /// The message reads missingPages.Length before the body runs, so a null array throws
        /// NullReferenceException here; three entries give "3 page(s) missing. See extended error
        /// information."
        /// </summary>
        public MissingPagesException(MissingPageEntry[] missingPages):base(string.Format("{0} page(s) missing. See extended error information.", missingPages.Length))
        {
            _missingPages.AddRange(missingPages);
        }
        
        public MissingPageEntryCollection MissingPages {
            get {
                return _missingPages; 
            }
        }
    }
}
