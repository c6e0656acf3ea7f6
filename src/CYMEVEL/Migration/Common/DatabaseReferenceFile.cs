/*
 * Describes a database reference stored as a UTF-8 JSON file: a connection string, a provider,
 * data paths, a schema, and a map from archive names to lists of strings. FromFile reads and
 * deserializes such a file and records its path in FileName, which is kept out of the JSON.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace CYMEVEL.Migration.Common
{
    public class DatabaseReferenceFile
    {
        public string ConnectionString { get; set; }
        public string DBProvider { get; set; }
        public List<string> DataPath { get; set; }
        public string Schema { get; set; }
        /// <summary>
        /// Keys compare case-insensitively under the current culture.
        /// </summary>
        public Dictionary<String, List<String>> ArchiveMappings { get; set; } = new Dictionary<String, List<String>>(StringComparer.CurrentCultureIgnoreCase);

        private string fileName;
        [JsonIgnore]
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public static DatabaseReferenceFile FromFile(string fileName)
        {
            DatabaseReferenceFile file = null;
            // A missing file or unparsable JSON yields null. A parse error is also shown in a
            // message box before null is returned.
            if (System.IO.File.Exists(fileName))
            {
                try
                {
                    file = JsonConvert.DeserializeObject<DatabaseReferenceFile>(System.IO.File.ReadAllText(fileName, Encoding.UTF8));
                }
                catch (Exception ex)
                {
                    DevExpress.XtraEditors.XtraMessageBox.Show("Fehler JSON: " + ex.ToString());
                }
                if (file != null)
                {
                    file.FileName = fileName;
                }
            }
            return file;
        }
    }
}
