// Stand-in for the ELO Index Server (no such server runs here): one in-memory repository per
// IndexServerURL, shared by every connection to that URL. It keeps folders and documents, masks,
// users, notes, map data and links, and answers every call from what was stored.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EloixClient.IndexServer
{
    public interface IXConnIXServicePortIF_2
    {
        EditInfo createSord(string parentId, string maskId, EditInfoZ editInfoZ);
        DocMask checkoutDocMask(string maskId, DocMaskZ docMaskZ, LockZ lockZ);
        DocMask createDocMask(string maskId);
        int checkinDocMask(DocMask docMask, DocMaskZ docMaskZ, LockZ lockZ);
        UserInfo createUser(string userId);
        int[] checkinUsers(UserInfo[] userInfos, CheckinUsersZ checkinUsersZ, LockZ lockZ);
        Any executeRegisteredFunction(string functionName, Any args);
    }

    public class IXServer : IXConnIXServicePortIF_2
    {
        public const int ROOT_ID = 1;

        private static readonly Dictionary<string, IXServer> Servers = new Dictionary<string, IXServer>(StringComparer.OrdinalIgnoreCase);

        private readonly object _sync = new object();
        private readonly Dictionary<int, Sord> _sords = new Dictionary<int, Sord>();
        private readonly Dictionary<int, DocMask> _masks = new Dictionary<int, DocMask>();
        private readonly Dictionary<int, UserInfo> _users = new Dictionary<int, UserInfo>();
        private readonly List<Note> _notes = new List<Note>();
        private readonly Dictionary<string, Dictionary<string, string>> _maps = new Dictionary<string, Dictionary<string, string>>();
        private int _nextId = ROOT_ID + 1;

        private IXServer(string url)
        {
            ArchiveGuid = NewGuid();
            int ix = url.IndexOf("/ix-", StringComparison.OrdinalIgnoreCase);
            ArchiveName = ix >= 0 ? url.Substring(ix + 4).Split('/')[0] : url;
            _sords[ROOT_ID] = new Sord { id = ROOT_ID, guid = NewGuid(), name = ArchiveName, parentId = 0 };
        }

        /// <summary>The repository served at this URL, created empty on first use.</summary>
        public static IXServer ForUrl(string url)
        {
            lock (Servers)
            {
                IXServer server;
                if (!Servers.TryGetValue(url, out server))
                {
                    server = new IXServer(url);
                    Servers.Add(url, server);
                }
                return server;
            }
        }

        public string ArchiveGuid { get; private set; }
        public string ArchiveName { get; set; }

        /// <summary>Server setting: the version string the server reports.</summary>
        public string Version { get; set; } = "12.00.000.000";

        /// <summary>Server setting: the licence holder the server reports.</summary>
        public string Licensee { get; set; } = "Stand-in repository (no licence holder)";

        #region IXConnIXServicePortIF_2

        public EditInfo createSord(string parentId, string maskId, EditInfoZ editInfoZ)
        {
            lock (_sync)
            {
                EditInfo info = new EditInfo { maskNames = _masks.Values.OrderBy(m => m.id).Select(m => new MaskName { id = m.id, name = m.name }).ToArray() };
                if (parentId != null)
                {
                    Sord parent = FindSord(parentId);
                    DocMask mask = string.IsNullOrEmpty(maskId) ? null : FindMask(maskId);
                    info.sord = new Sord { parentId = parent.id, mask = mask == null ? 0 : mask.id, maskName = mask == null ? null : mask.name, IDate = DateTime.Now, XDate = DateTime.Now };
                }
                return info;
            }
        }

        public DocMask checkoutDocMask(string maskId, DocMaskZ docMaskZ, LockZ lockZ)
        {
            lock (_sync)
            {
                // The lock asked for in lockZ is not taken and docMaskZ does not narrow the
                // members copied, whereas the Index Server can lock the mask on checkout.
                return FindMask(maskId).Copy();
            }
        }

        public DocMask createDocMask(string maskId)
        {
            return new DocMask();
        }

        public int checkinDocMask(DocMask docMask, DocMaskZ docMaskZ, LockZ lockZ)
        {
            lock (_sync)
            {
                if (docMaskZ.bset == DocMaskC.mbOnlyUnlock.bset)
                    return docMask.id;
                if (string.IsNullOrEmpty(docMask.name))
                    throw new ArgumentException("A mask needs a name");
                DocMask sameName = _masks.Values.FirstOrDefault(m => string.Equals(m.name, docMask.name, StringComparison.OrdinalIgnoreCase));
                if (sameName != null && sameName.id != docMask.id)
                    throw new InvalidOperationException("Mask " + docMask.name + " exists already");
                if (docMask.lines != null && docMask.lines.Select(l => l.id).Distinct().Count() != docMask.lines.Length)
                    throw new InvalidOperationException("Mask " + docMask.name + " has two lines with one id");
                DocMask stored = docMask.Copy();
                if (stored.id < 0)
                    stored.id = _masks.Count == 0 ? 1 : _masks.Keys.Max() + 1;
                _masks[stored.id] = stored;
                return stored.id;
            }
        }

        public UserInfo createUser(string userId)
        {
            return new UserInfo();
        }

        public int[] checkinUsers(UserInfo[] userInfos, CheckinUsersZ checkinUsersZ, LockZ lockZ)
        {
            lock (_sync)
            {
                bool createNew = (checkinUsersZ.bset & CheckinUsersC.NEW_USER.bset) != 0;
                List<int> ids = new List<int>();
                foreach (UserInfo user in userInfos)
                {
                    if (string.IsNullOrEmpty(user.name))
                        throw new ArgumentException("A user needs a name");
                    UserInfo existing = FindUser(user.name);
                    if (user.id < 0 && !createNew)
                        throw new InvalidOperationException("User " + user.name + " is not known and NEW_USER was not asked for");
                    if (user.id < 0 && existing != null)
                        throw new InvalidOperationException("User " + user.name + " exists already");
                    UserInfo stored = new UserInfo { id = user.id < 0 ? NextId() : user.id, name = user.name, flags = user.flags, pwd = user.pwd };
                    _users[stored.id] = stored;
                    ids.Add(stored.id);
                }
                return ids.ToArray();
            }
        }

        /// <summary>
        /// RF_updateKeywording takes the object id, the new short name and pairs of key name and
        /// value; it writes them to the object's mask lines.
        /// </summary>
        public Any executeRegisteredFunction(string functionName, Any args)
        {
            // Only RF_updateKeywording is known here and any other name throws, whereas a real
            // Index Server runs whatever registered functions its server scripts define.
            if (functionName != "RF_updateKeywording")
                throw new InvalidOperationException("Unknown registered function " + functionName);
            object[] values = (object[])AnyToObject.toObject(args);
            lock (_sync)
            {
                Sord sord = FindSord(Convert.ToString(values[0])).Copy();
                sord.name = Convert.ToString(values[1]);
                foreach (object[] pair in ((object[])values[2]).Cast<object[]>())
                    SetKey(sord, Convert.ToString(pair[0]), Convert.ToString(pair[1]));
                StoreSord(sord);
                return AnyToObject.fromObject(sord.id);
            }
        }

        #endregion

        #region calls of the client wrapper

        /// <summary>The number of open sessions.</summary>
        public int Sessions { get; private set; }

        /// <summary>Opens a session for the user and returns its id; a new user name is registered.</summary>
        public int logon(string userName)
        {
            lock (_sync)
            {
                Sessions++;
                // An unknown name is registered as a new user and no password is checked, whereas
                // a real Index Server refuses a logon by a user it does not know.
                UserInfo user = FindUser(userName);
                if (user == null)
                {
                    user = new UserInfo { id = NextId(), name = userName };
                    _users[user.id] = user;
                }
                return user.id;
            }
        }

        public void logout()
        {
            lock (_sync)
            {
                Sessions--;
            }
        }

        public UserInfo findUser(string userName)
        {
            lock (_sync)
            {
                return FindUser(userName);
            }
        }

        /// <summary>A copy of the object with this id or GUID.</summary>
        public Sord checkoutSord(string objId)
        {
            lock (_sync)
            {
                return FindSord(objId).Copy();
            }
        }

        public Sord[] findChildren(int parentId)
        {
            lock (_sync)
            {
                return _sords.Values.Where(s => s.parentId == parentId && s.id != ROOT_ID).OrderBy(s => s.id).Select(s => s.Copy()).ToArray();
            }
        }

        /// <summary>Stores a folder or a document's index data; a new object gets its id and GUID.</summary>
        public int checkinSord(Sord sord)
        {
            lock (_sync)
            {
                return StoreSord(sord.Copy());
            }
        }

        /// <summary>Stores a new document: its index data and its first version.</summary>
        public int checkinDocument(Sord sord, DocVersion version)
        {
            lock (_sync)
            {
                Sord stored = sord.Copy();
                stored.type = Sord.DOCUMENT;
                stored.docVersion = new DocVersion { id = NextId(), ext = version.ext, md5 = version.md5, comment = version.comment, content = (byte[])version.content.Clone() };
                return StoreSord(stored);
            }
        }

        public void moveSord(int objId, int newParentId)
        {
            lock (_sync)
            {
                Sord sord = FindSord(objId.ToString());
                Sord parent = FindSord(newParentId.ToString());
                for (Sord p = parent; p.id != ROOT_ID; p = _sords[p.parentId])
                {
                    if (p.id == sord.id)
                        throw new InvalidOperationException("Cannot move an object below itself");
                }
                sord.parentId = parent.id;
            }
        }

        public void linkSords(int fromId, int[] toIds)
        {
            lock (_sync)
            {
                Sord from = FindSord(fromId.ToString());
                foreach (int toId in toIds)
                {
                    Sord to = FindSord(toId.ToString());
                    from.links = from.links.Union(new[] { to.id }).ToArray();
                    to.links = to.links.Union(new[] { from.id }).ToArray();
                }
            }
        }

        public int checkinNote(Note note)
        {
            lock (_sync)
            {
                FindSord(note.objId.ToString());
                if (note.ownerId >= 0 && !_users.ContainsKey(note.ownerId))
                    throw new InvalidOperationException("Unknown note owner " + note.ownerId);
                Note stored = note.Copy();
                if (stored.id < 0)
                    stored.id = NextId();
                _notes.RemoveAll(n => n.id == stored.id);
                _notes.Add(stored);
                return stored.id;
            }
        }

        public Note[] checkoutNotes(int objId)
        {
            lock (_sync)
            {
                return _notes.Where(n => n.objId == objId).OrderBy(n => n.id).Select(n => n.Copy()).ToArray();
            }
        }

        public void checkinMap(string domain, int objId, KeyValue[] data)
        {
            lock (_sync)
            {
                FindSord(objId.ToString());
                Dictionary<string, string> map;
                string mapKey = MapKey(domain, objId);
                if (!_maps.TryGetValue(mapKey, out map))
                    _maps[mapKey] = map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (KeyValue kv in data)
                    map[kv.key] = kv.value;
            }
        }

        public KeyValue[] checkoutMap(string domain, int objId)
        {
            lock (_sync)
            {
                Dictionary<string, string> map;
                if (!_maps.TryGetValue(MapKey(domain, objId), out map))
                    return new KeyValue[0];
                return map.Select(kv => new KeyValue { key = kv.Key, value = kv.Value }).ToArray();
            }
        }

        #endregion

        #region repository rules

        private int NextId()
        {
            return _nextId++;
        }

        private static string NewGuid()
        {
            return "(" + Guid.NewGuid().ToString().ToUpper() + ")";
        }

        /// <summary>Map data is kept per domain, named in any case, and object.</summary>
        private static string MapKey(string domain, int objId)
        {
            return domain.ToLower() + "/" + objId;
        }

        private UserInfo FindUser(string userName)
        {
            return _users.Values.FirstOrDefault(u => string.Equals(u.name, userName, StringComparison.OrdinalIgnoreCase));
        }

        private DocMask FindMask(string maskId)
        {
            int id;
            DocMask mask = int.TryParse(maskId, out id) && _masks.ContainsKey(id)
                ? _masks[id]
                : _masks.Values.FirstOrDefault(m => string.Equals(m.name, maskId, StringComparison.OrdinalIgnoreCase));
            if (mask == null)
                throw new KeyNotFoundException("[ELOIX:5023] Mask not found: " + maskId);
            return mask;
        }

        private Sord FindSord(string objId)
        {
            int id;
            Sord sord = int.TryParse(objId, out id)
                ? (_sords.ContainsKey(id) ? _sords[id] : null)
                : _sords.Values.FirstOrDefault(s => string.Equals(s.guid, objId, StringComparison.OrdinalIgnoreCase));
            if (sord == null)
                throw new KeyNotFoundException("[ELOIX:5023] Object not found: " + objId);
            return sord;
        }

        /// <summary>Writes one key by its mask line name; a key without a line on the mask is not kept.</summary>
        private void SetKey(Sord sord, string name, params string[] data)
        {
            DocMaskLine line = sord.mask > 0 ? FindMask(sord.mask.ToString()).lines.FirstOrDefault(l => string.Equals(l.key, name, StringComparison.OrdinalIgnoreCase)) : null;
            if (line == null)
                return;
            sord.objKeys = sord.objKeys.Where(k => k.id != line.id).Concat(new[] { new ObjKey { id = line.id, name = line.key, data = data } }).OrderBy(k => k.id).ToArray();
        }

        private int StoreSord(Sord sord)
        {
            Sord parent = FindSord(sord.parentId.ToString());
            if (parent.type == Sord.DOCUMENT)
                throw new InvalidOperationException("A document cannot hold other objects");
            DocMask mask = !string.IsNullOrEmpty(sord.maskName) ? FindMask(sord.maskName) : sord.mask > 0 ? FindMask(sord.mask.ToString()) : null;
            sord.mask = mask == null ? 0 : mask.id;
            sord.maskName = mask == null ? null : mask.name;
            ObjKey[] keys = sord.objKeys ?? new ObjKey[0];
            sord.objKeys = new ObjKey[0];
            foreach (ObjKey key in keys)
            {
                DocMaskLine line = mask == null || !string.IsNullOrEmpty(key.name) ? null : mask.lines.FirstOrDefault(l => l.id == key.id);
                SetKey(sord, line != null ? line.key : key.name, key.data ?? new string[0]);
            }
            if (sord.id < 0)
            {
                sord.id = NextId();
                sord.guid = NewGuid();
            }
            else if (_sords.ContainsKey(sord.id))
            {
                Sord old = _sords[sord.id];
                sord.guid = old.guid;
                sord.docVersion = old.docVersion ?? sord.docVersion;
                sord.links = old.links;
            }
            _sords[sord.id] = sord;
            return sord.id;
        }

        #endregion
    }
}
