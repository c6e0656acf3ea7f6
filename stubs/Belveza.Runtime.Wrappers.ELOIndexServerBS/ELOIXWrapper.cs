// Stand-in for the maker's ELO Index Server client wrapper (Belveza.Runtime.Wrappers.ELOIndexServerBS,
// not served): logs in to the in-memory Index Server stand-in and does the repository work
// ELOIXProvider asks of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELOIXWrapper
    {
        private readonly ELOIXConfig _config;
        private IXServer _server;
        private int _userId = -1;

        public ELOIXWrapper(ELOIXConfig config)
        {
            _config = config;
            MaskCache = new ELOMaskCache(this);
        }

        /// <summary>Separator of repository paths and of several values in one key.</summary>
        public static string ELODelimiter
        {
            get { return "¶"; }
        }

        public IXConnIXServicePortIF_2 IndexServer
        {
            get { return Server; }
        }

        public ELOMaskCache MaskCache { get; private set; }

        internal IXServer Server
        {
            get
            {
                if (_server == null)
                    throw new InvalidOperationException("Not logged in to the Index Server");
                return _server;
            }
        }

        public void Login()
        {
            if (string.IsNullOrEmpty(_config.IndexServerURL))
                throw new ArgumentException("No Index Server URL given");
            if (string.IsNullOrEmpty(_config.UserName))
                throw new ArgumentException("No user name given for " + _config.IndexServerURL);
            _server = IXServer.ForUrl(_config.IndexServerURL);
            _userId = _server.logon(_config.UserName);
        }

        public void Logout()
        {
            if (_server != null)
                _server.logout();
            _server = null;
            _userId = -1;
        }

        public void CheckConnection()
        {
            Server.findUser(_config.UserName);
        }

        public string GetIXVersion()
        {
            return Server.Version;
        }

        public string GetLicenseeName()
        {
            return Server.Licensee;
        }

        public string GetArcGuid()
        {
            return Server.ArchiveGuid;
        }

        public string GetArcName()
        {
            return Server.ArchiveName;
        }

        /// <summary>The user's id, or -1 when the repository does not know the name.</summary>
        public int LookupUserName(string userName)
        {
            UserInfo user = Server.findUser(userName);
            return user == null ? -1 : user.id;
        }

        public ELODocMask ReadMask(string maskNameOrId)
        {
            return new ELODocMask(Server.checkoutDocMask(maskNameOrId, DocMaskC.mbAll, LockC.NO));
        }

        /// <summary>
        /// Walks the path from the repository root, creating missing folders; the flags give each
        /// new folder's sort order, one per path element. Returns the last folder's id.
        /// </summary>
        public string CreateRepositoryPath(string repositoryPath, string separator, string objectFlags)
        {
            string[] flags = string.IsNullOrEmpty(objectFlags) ? new string[0] : objectFlags.Substring(1).Split(new[] { separator }, StringSplitOptions.None);
            string[] names = SplitPath(repositoryPath, separator);
            int parentId = IXServer.ROOT_ID;
            for (int i = 0; i < names.Length; i++)
            {
                Sord folder = FindFolder(parentId, names[i]);
                if (folder == null)
                {
                    folder = NewFolder(parentId, null, names[i], i < flags.Length ? Convert.ToInt32(flags[i]) : 0);
                    folder.id = Server.checkinSord(folder);
                }
                parentId = folder.id;
            }
            return parentId.ToString();
        }

        /// <summary>The id of the path's last folder, or null when a folder of the path is missing.</summary>
        public string LookupRepositoryPath(string repositoryPath, string separator)
        {
            int parentId = IXServer.ROOT_ID;
            foreach (string name in SplitPath(repositoryPath, separator))
            {
                Sord folder = FindFolder(parentId, name);
                if (folder == null)
                    return null;
                parentId = folder.id;
            }
            return parentId.ToString();
        }

        public void MoveObject(string objectId, string targetId)
        {
            Server.moveSord(GetSordID(objectId), GetSordID(targetId));
        }

        public void AddLink(string startObjectId, string targetObjectId)
        {
            AddLink(startObjectId, new[] { targetObjectId });
        }

        public void AddLink(string startObjectId, string[] targetIds)
        {
            Server.linkSords(GetSordID(startObjectId), targetIds.Select(GetSordID).ToArray());
        }

        /// <summary>Stores a new document under the parameters' parent and returns its GUID.</summary>
        public string StoreDocument(ELOStoreDocumentParameters parameters)
        {
            Sord sord = Server.createSord(parameters.ParentID, string.IsNullOrEmpty(parameters.MaskName) ? null : parameters.MaskName, EditInfoC.mbAll).sord;
            sord.name = parameters.ShortDesc;
            sord.desc = parameters.Memo;
            sord.IDate = parameters.IDate;
            sord.XDate = parameters.XDate;
            sord.deleteDate = parameters.ExpiryDate;
            sord.fulltext = parameters.FullText ?? true;
            sord.acl = parameters.ACL;
            sord.ownerId = string.IsNullOrEmpty(parameters.UserID) ? _userId : Convert.ToInt32(parameters.UserID);
            sord.objKeys = parameters.KeyNames.Select((name, i) => new ObjKey
            {
                name = name,
                data = parameters.KeywordingMultiDataValues
                    ? (parameters.KeyValues[i] ?? string.Empty).Split(new[] { ELODelimiter }, StringSplitOptions.RemoveEmptyEntries)
                    : new[] { parameters.KeyValues[i] }
            }).ToArray();

            byte[] content;
            using (MemoryStream ms = new MemoryStream())
            {
                parameters.DocFileStream.CopyTo(ms);
                content = ms.ToArray();
            }
            string md5;
            using (MD5 hash = MD5.Create())
            {
                md5 = BitConverter.ToString(hash.ComputeHash(content)).Replace("-", string.Empty);
            }
            if (parameters.BuildCheckSum)
                parameters.MD5CheckSum = md5;

            DocVersion version = new DocVersion { ext = Path.GetExtension(parameters.FileName).TrimStart('.'), md5 = md5, comment = parameters.VersionComment, content = content };
            int id = Server.checkinDocument(sord, version);
            return Server.checkoutSord(id.ToString()).guid;
        }

        public int GetSordID(string guidOrId)
        {
            return Server.checkoutSord(guidOrId).id;
        }

        public ELODocumentVersion GetDocumentWorkVersion(string guid)
        {
            return new ELODocumentVersion { DocumentID = Server.checkoutSord(guid).docVersion.id };
        }

        public void WriteMap(ELOMapData data)
        {
            Server.checkinMap(data.DomainName, GetSordID(data.ObjectID), data.KeyValues.Select(kv => new KeyValue { key = kv.Key, value = kv.Value }).ToArray());
        }

        /// <summary>A new note on the object, owned by the logged-in user until the caller changes it.</summary>
        public ELOIXNote CreateNote(string guid)
        {
            return new ELOIXNote { objId = GetSordID(guid), UserID = _userId, Date = DateTime.Now, Type = NoteType.Normal };
        }

        public void WriteNote(ELOIXNote note)
        {
            note.id = Server.checkinNote(note);
        }

        private static string[] SplitPath(string repositoryPath, string separator)
        {
            string[] names = repositoryPath.Substring(separator.Length).Split(new[] { separator }, StringSplitOptions.None);
            if (names.Any(n => n.Trim().Length == 0))
                throw new ArgumentException("Empty folder name in repository path " + repositoryPath);
            return names;
        }

        /// <summary>A new folder below the parent, not yet checked in.</summary>
        internal Sord NewFolder(int parentId, string maskId, string name, int sortOrder)
        {
            Sord folder = Server.createSord(parentId.ToString(), maskId, EditInfoC.mbAll).sord;
            folder.name = name;
            folder.sortOrder = sortOrder;
            return folder;
        }

        internal Sord FindFolder(int parentId, string name)
        {
            return Server.findChildren(parentId).FirstOrDefault(s => s.type != Sord.DOCUMENT && string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>Masks read once per login, by name or number.</summary>
    public class ELOMaskCache
    {
        private readonly ELOIXWrapper _wrapper;
        private readonly Dictionary<string, ELODocMask> _masks = new Dictionary<string, ELODocMask>(StringComparer.OrdinalIgnoreCase);

        internal ELOMaskCache(ELOIXWrapper wrapper)
        {
            _wrapper = wrapper;
        }

        public ELODocMask this[string maskNameOrId]
        {
            get
            {
                lock (_masks)
                {
                    ELODocMask mask;
                    if (!_masks.TryGetValue(maskNameOrId, out mask))
                        _masks[maskNameOrId] = mask = _wrapper.ReadMask(maskNameOrId);
                    return mask;
                }
            }
        }
    }

    /// <summary>Transfer progress of a document upload; callers may pass none.</summary>
    public class ELOTransferStatus
    {
    }

    public class ELOStoreDocumentParameters
    {
        public ELOStoreDocumentParameters(string fileName, string versionComment, string shortDesc, string memo, DateTime iDate, DateTime xDate,
            string maskName, string[] keyNames, string[] keyValues, string parentID, string acl, ELOTransferStatus status)
        {
            FileName = fileName;
            VersionComment = versionComment;
            ShortDesc = shortDesc;
            Memo = memo;
            IDate = iDate;
            XDate = xDate;
            MaskName = maskName;
            KeyNames = keyNames;
            KeyValues = keyValues;
            ParentID = parentID;
            ACL = acl;
        }

        public string FileName { get; private set; }
        public string VersionComment { get; private set; }
        public string ShortDesc { get; private set; }
        public string Memo { get; private set; }
        public DateTime IDate { get; private set; }
        public DateTime XDate { get; private set; }
        public string MaskName { get; private set; }
        public string[] KeyNames { get; private set; }
        public string[] KeyValues { get; private set; }
        public string ParentID { get; private set; }
        public string ACL { get; private set; }

        public bool? FullText { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public string UserID { get; set; }
        public bool KeywordingMultiDataValues { get; set; }
        public bool BuildCheckSum { get; set; }
        public string MD5CheckSum { get; set; }
        public Stream DocFileStream { get; set; }
    }
}
