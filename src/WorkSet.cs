/*
 * Groups files under a name together with an archive path, a plugin id, a name filter, a search
 * depth and an enabled flag. A work set is either built from the files of one directory or read
 * from XML through XmlSerializer. Only ArchivePath raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace Belveza.ECM.Migration.Common
{
    public class WorkSet : INotifyPropertyChanged
    {
        private string _archivePath;

        public WorkSet()
        {
            // Each new set gets a fresh Id, depth 1, an empty item list and is enabled.
            // XmlSerializer runs this constructor too, so values absent from the XML keep these
            // defaults.
            Id = Guid.NewGuid();
            SearchDepth = 1;
            Items = new WorkItemCollection();
            Enabled = true;
        }

        public static WorkSet FromDirectory(string dirName, string filter)
        {
            WorkSet ws = new WorkSet() { Name = dirName };

            // Only the top level of dirName is listed, whatever SearchDepth holds. Every file
            // starts with conversion disabled, and the set's name is the directory path as given.
            foreach (string fileName in Directory.GetFiles(dirName, filter))
            {
                WorkItem wi = new WorkItem() { EnableForConversion = false, FileName = fileName };
                ws.Items.Add(wi);
            }

            return ws;
        }

        public static WorkSet FromFile(string fileName)
        {
            using (FileStream fs = File.OpenRead(fileName))
            {
                // The file stream is closed once deserialization returns or throws.
                return FromStream(fs);
            }
        }

        public static WorkSet FromStream(Stream stm)
        {
            XmlSerializer xsz = new XmlSerializer(typeof(WorkSet));
            // A new serializer is built per call, and the XML root element must be named WorkSet.
            return (WorkSet)xsz.Deserialize(stm);
        }

        public string ArchivePath
        {
            get { return _archivePath; }
            set
            {
                _archivePath = value;

                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ArchivePath"));
            }
        }

        public bool Enabled { get; set; }
        public Guid Id { get; set; }
        public Guid PluginId { get; set; }
        public string Name { get; set; }
        public string NameFilter { get; set; }
        public WorkItemCollection Items { get; set; }
        public int SearchDepth { get; set; }

        public override string ToString()
        {
            return Name;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
