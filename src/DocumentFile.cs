using System.Collections.Specialized;
namespace Belveza.ECM.Migration.Common {

    /// <summary>
    /// Describes a document file and its page files.
    /// </summary>
    public class DocumentFile {
        /// <summary>
        /// Gets or sets the initial page of this document.
        /// If the system uses single page mode, there is no initial page and this value should be -1
        /// </summary>
        public int InitialPage {
            // -1 means single page mode, which is also the default.
            get { return _initialPage; }
            set { _initialPage = value; }
        }
        /// <summary>
        /// If there are no stored document, pagesfiles or a targetfilename returns true
        /// otherwise always returns false
        /// </summary>
        /// <returns>True if the DocumentFile is empty</returns>
        public bool IsEmpty() {
            // InitialPage is not checked, and a null target name does not count as empty.
            if (_targetFileName=="" && _pageFileNames.Count==0) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Contains the file name of the current page in the stack
        /// </summary>
        public StringCollection PageFileNames {
            // There is only a getter. Callers fill this collection in place, and IsEmpty sees
            // those changes.
            get { return _pageFileNames; }
        }
        /// <summary>
        /// Gets or sets the target file name
        /// </summary>
        public string TargetFileName {
            get { return _targetFileName; }
            set { _targetFileName = value; }
        }

        private int _initialPage = -1;
        private StringCollection _pageFileNames = new StringCollection();
        private string _targetFileName = string.Empty;
    }
}
