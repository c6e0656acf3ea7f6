/*
 * Keeps username and password pairs in one shared in-memory instance, keyed by a string joined
 * from caller-supplied keys, and stores them as XML in passwordCache.xml beside the executing
 * assembly. Open builds that instance on first use, reading the file if it exists, and later calls
 * return the same object. RegisterCredentials adds or replaces an entry and then calls Save, so
 * every registration rewrites the whole file. Passwords are written through EncryptPassword, and
 * on load are decrypted only when IsEncrypted reports them as encrypted.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Belveza.ECM.Migration.Common {

    /// <summary>
    /// Contains a cache of credentials.
    /// </summary>
    public class CredentialsCache {

        /// <summary>
        /// Set only by Open, so Save needs an instance obtained through Open to know where to
        /// write.
        /// </summary>
        private string _fileName = string.Empty;
        private Dictionary<string, Credentials> _cacheItems = new Dictionary<string, Credentials>();

        /// <summary>
        /// Joins the parts with an underscore, e.g. ("server", "db") gives "server_db"; a single
        /// key "server_db" maps to the same entry.
        /// </summary>
        private string makeKey(string[] keys) {
            return string.Join("_", keys);
        }

        /// <summary>
        /// Clears all credentials and deletes cache
        /// </summary>
        public static void Clear() {
            // Empties the shared instance but keeps it, so a later Open returns that same, now
            // empty, object rather than reloading.
            string fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),"passwordCache.xml");
            if (_instance != null) {
                _instance._cacheItems.Clear();
            }
            if (File.Exists(fileName)) {
                File.Delete(fileName);
            }
        }

        private static CredentialsCache _instance = null;
        /// <summary>
        /// Opens the cache.
        /// </summary>
        /// <returns></returns>
        public static CredentialsCache Open() {
            // The first call loads the file and stores the instance; each later call skips loading
            // and returns it.
            CredentialsCache cache = _instance;
            if (cache == null) {
                string fileName = Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "passwordCache.xml");
                cache = new CredentialsCache();
                if (File.Exists(fileName)) {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(fileName);
                    // A key that appears twice in the file makes Dictionary.Add throw, which stops
                    // the load.
                    foreach (XmlNode node in doc.SelectSingleNode("passwordcache").SelectNodes("cacheitem")) {
                        string key = node.SelectSingleNode("key").InnerText;
                        XmlNode credsNode = node.SelectSingleNode("credentials");
                        Credentials creds = new Credentials();
                        creds.UserName = credsNode.SelectSingleNode("username").InnerText;
                        string password = credsNode.SelectSingleNode("password").InnerText;
                        // Plain-text passwords are accepted as they are; Save rewrites them in
                        // encrypted form.
                        creds.Password = Belveza.Security.Utils.IsEncrypted(password) ? Belveza.Security.Utils.DecryptPassword(password) : password;
                        cache._cacheItems.Add(key, creds);
                    }
                }
                cache._fileName = fileName;
                _instance = cache;
            }
            return cache;
        }

        /// <summary>
        /// Save credentials
        /// </summary>
        public void Save() {
            XmlDocument doc = new XmlDocument();
            XmlNode root = doc.AppendChild(doc.CreateElement("passwordcache"));
            // The whole dictionary is rewritten each time; nothing already in the file is merged
            // in.
            foreach (string key in _cacheItems.Keys) {
                XmlNode item = root.AppendChild(doc.CreateElement("cacheitem"));
                Credentials creds = _cacheItems[key];
                item.AppendChild(doc.CreateElement("key")).InnerText = key;
                XmlNode itemCreds = item.AppendChild(doc.CreateElement("credentials"));
                itemCreds.AppendChild(doc.CreateElement("username")).InnerText = creds.UserName;
                itemCreds.AppendChild(doc.CreateElement("password")).InnerText = Belveza.Security.Utils.EncryptPassword(creds.Password);
            }
            doc.Save(_fileName);
        }

        /// <summary>
        /// Gets the credentials for a query.
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        public Credentials QueryCredentials(params string[] keys) {
            Credentials results = null;
            // Returns null when no entry matches the joined key.
            if (_cacheItems.ContainsKey(makeKey(keys))) {
                results = _cacheItems[makeKey(keys)];
            }
            return results;
        }

        /// <summary>
        /// Registers credentials for the specified item
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="keys"></param>
        public void RegisterCredentials(string username, string password, params string[] keys) {
            if (_cacheItems.ContainsKey(makeKey(keys))) {
                this._cacheItems[makeKey(keys)] = new Credentials(username, password);
            } else {
                this._cacheItems.Add(makeKey(keys), new Credentials(username, password));
            }
            // Saving here persists the change at once, so callers need no separate Save call.
            Save();
        }
    }
}
