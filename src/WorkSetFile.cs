/*
 * An XML-serialized file that holds a WorkSetCollection and can write itself back whenever that
 * collection raises ListChanged. The SourceWorksets setter moves the change handler from the old
 * collection to the new one, so it follows whichever collection is assigned. The handler saves
 * only when IsLoading is false and _autoSave is true. FromStream clears IsLoading after
 * deserializing, and FromFile also records the path that the parameterless Save writes to.
 */
using System.IO;
using System.Xml.Serialization;

namespace Belveza.ECM.Migration.Common
{
    [XmlRoot]
    public class WorkSetFile
    {
        WorkSetCollection _sourceWorksets;
        bool _autoSave = false;
        string _fileName;

        /// <summary>
        /// Starts true so that list changes raised while XmlSerializer fills the collection cause
        /// no save; a WorkSetFile made with new keeps it true until a caller clears it.
        /// </summary>
        bool _isLoading = true;

        public WorkSetFile()
        {
            SourceWorksets = new WorkSetCollection();
        }

        private void _sourceWorksets_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            if (!_isLoading && _autoSave)
            {
                Save();
            }
        }        

        /// <summary>
        /// A public read/write property without XmlIgnore, so XmlSerializer also writes it to the
        /// XML; FromStream sets it to false after loading whatever the stored value was.
        /// </summary>
        public bool IsLoading
        {
            get{ return _isLoading; }
            set{ _isLoading = value; }
        }

        public static WorkSetFile FromFile(string fileName)
        {
            using (FileStream stm = File.OpenRead(fileName))
            {
                WorkSetFile file = WorkSetFile.FromStream(stm);
                // FileName is XmlIgnore'd, so it is set after deserialization from the path that
                // was actually opened.
                file.FileName = fileName;
                return file;
            }
        }

        public static WorkSetFile FromStream(System.IO.Stream stm)
        {
            XmlSerializer ser = new XmlSerializer(typeof(WorkSetFile));
            WorkSetFile file = (WorkSetFile)ser.Deserialize(stm);            
            file.IsLoading = false;
            return file;
        }
        /// <summary>
        /// Writes to the path FileName holds, which only FromFile or a caller sets; when FileName
        /// is null, the FileStream constructor throws.
        /// </summary>
        public void Save()
        {
            Save(FileName);
        }
        
        public void Save(string fileName)
        {
            // FileMode.Create truncates the existing file, so the whole object is rewritten each
            // time.
            using (FileStream stm = new FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                Save(stm);
            }
        }

        public void Save(System.IO.Stream stm)
        {
            XmlSerializer ser = new XmlSerializer(typeof(WorkSetFile));
            ser.Serialize(stm, this);
        }

        [XmlIgnore]
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public WorkSetCollection SourceWorksets
        {
            get { return _sourceWorksets; }
            set 
            {
                // The handler is detached from the previous collection so that collection no
                // longer triggers saves of this file.
                if (_sourceWorksets != null)
                {
                    _sourceWorksets.ListChanged -= _sourceWorksets_ListChanged;
                }

                _sourceWorksets = value;

                if (value != null)
                {
                    _sourceWorksets.ListChanged += _sourceWorksets_ListChanged;
                }
            }
        }

    }
}
