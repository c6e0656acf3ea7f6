/*
 * Connects a migration run to an ELO Index Server and stores documents, folder structures,
 * keywording masks, users, notes and map data through it. The session is created lazily: the
 * protected IXWrapper property calls Login on first use, which sets the wrapper and the server
 * version that GetMajorVersion and LookupUserName read later. StoreDocument builds the folder
 * structure first, then checks in the file with its keys, then writes map data, notes and full
 * text. When the profile selects the XML/FTP export format, StoreDocument hands the whole object
 * to a separate store provider instead and returns its result. Several methods lock on the
 * IndexServer port so server calls made through it run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;
using System.Text;

using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;

using Belveza.Parsers.Expressions;

using log4net;
using System.Reflection;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.ECM.Migration.Common
{
    /// <summary>
    /// Provider for all activities that affect the ELO service
    /// </summary>
    public class ELOIXProvider : ELOScriptableProvider, IELOProvider, IELOStoreProvider, IDisposable
    {
        /// <summary>
        /// Logger
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Read by GetArchiveGuid as a cached value; while empty, the GUID is fetched from the
        /// server.
        /// </summary>
        private string m_archiveGuid = null;
        /// <summary>
        /// Supplies credentials and URL for the lazy login, the full text directory and the export
        /// format.
        /// </summary>
        private ConnectionProfile m_connectionProfile;
        /// <summary>
        /// Starts as the class logger and is replaced when LoggerRepository is set; members that
        /// write through the static log are not redirected.
        /// </summary>
        private ILog m_logger = log;
        /// <summary>
        /// Returned by LastDuration; nothing shown here changes it from 0.
        /// </summary>
        private int m_lastDuration = 0;
        /// <summary>
        /// Filled by Login from the server's IX version string, for example "9.03.012"; empty until
        /// the first login.
        /// </summary>
        private string m_version = string.Empty;
        /// <summary>
        /// Null until the first successful login and again after Dispose; read it through IXWrapper
        /// unless a login must be avoided.
        /// </summary>
        private ELOIXWrapper m_ixWrapper = null;
        /// <summary>
        /// Non-null only for the XML/FTP export format, in which case StoreDocument delegates to it
        /// without needing a server session.
        /// </summary>
        private IELOStoreProvider m_storeProvider = null;
        private string m_delimiter = string.Empty;

        /// <summary>
        ///     Constructor for class <see cref="ELOIXProvider">class</see>
        /// </summary>
        public ELOIXProvider(ConnectionProfile profile)
        {
            // Default list delimiter returned by GetDelimiter until SetDelimiter replaces it.
            m_delimiter = "¶";

            // store connection
            m_connectionProfile = profile;

            // Only this export format gets a separate store provider; for any other format
            // documents go to the Index Server directly.
            if (profile.ExportFormat == ExportFormat.XMLFTP4ELO) {
                m_storeProvider = new XMLImportFTP4ELOProvider(profile);
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Dispose current instance
        /// </summary>
        public void Dispose()
        {
            // Logs out only when a session exists, so calling Dispose twice or before any server
            // use does nothing.
            if (m_ixWrapper != null)
            {
                m_ixWrapper.Logout();
                // Clearing the field means a later IXWrapper access logs in again rather than
                // using the logged-out session.
                m_ixWrapper = null;
            }
        }

        #endregion

        /// <summary>
        /// Expose IS IXWrapper interface
        /// </summary>
        public EloixClient.IndexServer.IXConnIXServicePortIF_2 IndexServer { get { return IXWrapper.IndexServer; } }

        #region IELOProvider Members
        /// <summary>
        /// Set context provider for logging purposes
        /// </summary>
        public log4net.Repository.ILoggerRepository LoggerRepository { set { this.m_logger = log4net.LogManager.GetLogger(value.Name, typeof(ELOIXProvider)); } }

        /// <summary>
        /// Get instance to underlying ELOIXWrapper instance
        /// </summary>
        /// <exception cref="ELOProviderException">[ERROR_LOGIN]Not able to login</exception>
        protected ELOIXWrapper IXWrapper
        {
            // Every server-facing member goes through this getter, so the first one called
            // triggers the login with the profile's credentials.
            get {
                if (this.m_ixWrapper == null)
                {
                    // Logs in lazily on first use; Login assigns m_ixWrapper and m_version.
                    if (!Login(this.m_connectionProfile.ELOUserName, this.m_connectionProfile.ELOPassword, this.m_connectionProfile.RepositoryURL))
                        throw new ELOProviderException("Error while logging on to archive '{0}' with user '{1}'", ELOExceptionTopic.Login, this.m_connectionProfile.ArcName, this.m_connectionProfile.ELOUserName);
                }

                // After a successful Login this is non-null; Login throws on failure, so a null
                // result is not returned here.
                return this.m_ixWrapper;
            }
        }

        /// <summary>
        /// Retrieve last execution duration [in s]
        /// </summary>
        public int LastDuration { get { return m_lastDuration; } }

        /// <summary>
        /// IXConnect wrapper
        /// </summary>
        /// <param name="startObjectID"></param>
        /// <param name="targetIDs"></param>
        public void AddLink(string startObjectID, string[] targetIDs)
        {
            // Links the start object to each target ID in one wrapper call; the first call logs in
            // if needed.
            IXWrapper.AddLink(startObjectID, targetIDs);
        }

        /// <summary>
        /// IXConnect wrapper
        /// </summary>
        /// <param name="startObjectID"></param>
        /// <param name="targetObjectID"></param>
        public void AddLink(string startObjectID, string targetObjectID)
        {
            // Single-target form of the link call above.
            IXWrapper.AddLink(startObjectID, targetObjectID);
        }

        /// <summary>
        /// Create the entire repository path and return the last folder's ID
        /// </summary>
        /// <param name="repositoryPath">Full path in repository to create</param>
        /// <returns>ID of last folder created</returns>
        public string CreateRepositoryPath(string repositoryPath)
        {
            // Uses an empty flags string, so no sort modes are set for the created folders.
            return CreateRepositoryPath(repositoryPath, string.Empty);
        }

        /// <summary>
        /// Create the entire repository path and return the last folder's ID
        /// </summary>
        /// <param name="repositoryPath">Full path in repository to create</param>
        /// <param name="objectFlags">ELO structure sort mode flags</param>
        /// <returns>ID of last folder created</returns>
        public string CreateRepositoryPath(string repositoryPath, string objectFlags)
        {
            // The first character of the path is passed as its delimiter, so a path like
            // "¶Root¶Sub" is split on '¶'; an empty path throws from Substring.
            return IXWrapper.CreateRepositoryPath(repositoryPath, repositoryPath.Substring(0, 1), objectFlags);
        }

        /// <summary>
        /// Complete data if required
        /// </summary>
        /// <param name="eloObject"></param>
        public void CheckObject(IELOObject eloObject)
        {
            // Fills in the object's data through the object itself; no server call is made here.
            eloObject.CheckELOObject();
        }

        /// <summary>
        /// Retrieve current archive GUID
        /// </summary>
        /// <returns>Current archive GUID</returns>
        public string GetArchiveGuid()
        {
            // m_archiveGuid is never assigned, so each call asks the server.
            string tmp = m_archiveGuid;

            // Empty and null are treated the same, so the server is asked in both cases.
            if (String.IsNullOrEmpty(tmp))
            {
                tmp = IXWrapper.GetArcGuid();
            }

            return tmp;
        }

        /// <summary>
        /// Forwards to the wrapper; the first call logs in if needed.
        /// </summary>
        public string GetArchiveName()
        {
            return IXWrapper.GetArcName();
        }

        /// <summary>
        /// Retrieve current delimiter
        /// </summary>
        /// <returns>Current delimiter</returns>
        public string GetDelimiter()
        {
            // Returns "¶" unless SetDelimiter has changed it.
            return m_delimiter;
        }

        /// <summary>
        /// Retrieve major version of current installation
        /// </summary>
        /// <returns></returns>
        public int GetMajorVersion()
        {
            // -1 is returned when the version string does not start with a numeric segment.
            int version = -1;
            // Reading the property forces a login, so m_version is filled before it is split
            // below.
            ELOIXWrapper ixWrapper = IXWrapper;
            // Only the part before the first dot counts: "9.03.012" gives "9" and so 9.
            var temp = m_version.Split(new char[]{ '.'});
            if (Utils.IsNumeric(temp[0]))
                version = Convert.ToInt32(temp[0]);

            return version;
        }
        
        /// <summary>
        /// Get all mask names available in repository
        /// </summary>
        /// <returns>list of mask names</returns>
        public string[] GetMaskList()
        {
            // Names are collected in the order the server lists them in the edit info.
            List<string> masks = new List<string>();
            EloixClient.IndexServer.EditInfo ed = null;
            // Serializes this server call with the other locked sections of this class.
            lock (this.IndexServer)
            {
                try
                {
                    //set flags to all
                    var bset = EloixClient.IndexServer.EditInfoC.mbAll;
                    // A blank sord created with all edit-info flags carries the full list of mask
                    // names, which is the only part used here.
                    ed = this.IndexServer.createSord(null, null, bset);
                    //loop through maskNames and get them
                    for (int i = 0; i < ed.maskNames.Length; i++)
                    {
                        EloixClient.IndexServer.MaskName em = ed.maskNames[i];
                        string mask = em.name;
                        masks.Add(mask);
                    }
                }
                catch (Exception ex) { m_logger.Error("GetMaskList() error occured: ", ex);  throw; }
            }

            // Errors are logged and rethrown above, so reaching this line means the full list was
            // read.
            return masks.ToArray();
        }
        /// <summary>
        /// Loopup a single mask
        /// </summary>
        /// <param name="maskNameOrId">mask Name or reference</param>
        /// <returns>fields of specified mask</returns>
        public ELOMaskField[] GetMaskFields(string maskNameOrId)
        {
            // Only index, name and caption are copied from each mask line.
            List<ELOMaskField> outList = new List<ELOMaskField>();

            ELOIXWrapper ixWrapper = IXWrapper;
            // Accepts either a mask name or an ID as the wrapper's ReadMask does.
            ELODocMask mask = ixWrapper.ReadMask(maskNameOrId);
            foreach (ELODocMaskLine mLine in mask.Lines) {
                var mField = new ELOMaskField();
                mField.Index = mLine.Index;
                mField.Name = mLine.Name;
                mField.Caption = mLine.Caption;
                outList.Add(mField);
            }
                        
            return outList.ToArray();
        }

        /// <summary>
        /// Get license holder's name
        /// </summary>
        /// <returns>Name of license holder</returns>
        public string GetLicensee()
        {
            // The first call logs in if needed.
            return IXWrapper.GetLicenseeName();
        }

        /// <summary>
        /// Get repository URL
        /// </summary>
        /// <returns>Repository URL</returns>
        public string GetRepositoryURL()
        {
            // Read from the profile, so no login is needed.
            return m_connectionProfile.RepositoryURL;
        }

        /// <summary>
        /// Lookup a mask using a full qualified mask name
        /// </summary>
        /// <param name="kfName">Primary key of mask to lookup</param>
        /// <returns>Mask ID or -1 if not found</returns>
        public int LookupMaskName(string kfName)
        {
			// Logged at debug level before any server call.
			m_logger.DebugFormat("ELOIXWrapper::LookupMaskName(" + kfName + ")");
            // Stays -1 when the checkout returns null or fails with the mask-not-found error.
            int iID = -1;
            try
            {
                // WriteKeywordingForm calls this while already holding the same lock; a C# lock
                // can be re-entered by the thread holding it.
                lock (IndexServer)
                {
                    // The member-set value is passed as it stands; only the ID of the returned
                    // mask is read.
                    var bset = new EloixClient.IndexServer.DocMaskZ();
                    bset.bset = 1L;
                    // LockC.NO reads the mask without locking it on the server, so nothing needs
                    // to be checked in afterwards.
                    EloixClient.IndexServer.DocMask en = this.IndexServer.checkoutDocMask(kfName, bset, EloixClient.IndexServer.LockC.NO);
                    if (en != null)
                    {
                        iID = en.id;
                    }
                }
                // Logged only when no exception occurred.
                m_logger.InfoFormat("lookupMaskName resulting with MaskID:=" + iID.ToString());
            }
            catch (Exception ex)
            {
                // suppress WORDDOC2008 error; only a mask that is not found gives -1
                if (ex.Message.IndexOf("ELOIX:5023") == -1)
                {
                    // Any other server error is logged and rethrown to the caller.
                    m_logger.Error("lookupMaskName error occured: ", ex);
                    throw;
                }
            }
            // Either the mask ID or -1.
            return iID;
        }

        /// <summary>
        /// lookup user name in repository's user/group table and return user (group) ID
        /// </summary>
        /// <param name="userName">name of user to lookup</param>
        /// <returns>requested user group ID</returns>
        public int LookupUserName(string userName, bool create)
        {
            // The IXWrapper property logs in first if needed. A result of -1 means not found.
            int id = IXWrapper.LookupUserName(userName);
            // A user is created only when the lookup found none and the caller allowed creation.
            if (id == -1 && create)
            {
                try
                {
                    // m_ixWrapper is used directly because the IXWrapper call above has already
                    // logged in.
                    var eloUser = m_ixWrapper.IndexServer.createUser(null);
                    eloUser.name = userName;
                    // Fixed flags value set on every created user.
                    eloUser.flags = 134217728;
                    // A random GUID becomes the password, so the account is created without a
                    // known password.
                    eloUser.pwd = Guid.NewGuid().ToString();

                    // Default check-in mode for new users; replaced below for version 9 servers.
                    var bset = EloixClient.IndexServer.CheckinUsersC.NEW_USER;
                    if (m_ixWrapper.GetIXVersion().StartsWith("9.")) //implicitly adds ID (1) to new mask (only good for a single user)
                        bset = new EloixClient.IndexServer.CheckinUsersZ( 5);

                    // Only one user is sent, so the first returned ID belongs to it.
                    id = m_ixWrapper.IndexServer.checkinUsers(new EloixClient.IndexServer.UserInfo[] {eloUser}, bset, EloixClient.IndexServer.LockC.NO)[0];
                } catch (Exception ex)
                {
                    // Logged through the static logger, then rethrown so the caller sees the
                    // failure.
                    log.Error("Error creating user " + userName, ex);
                    throw;
                }
            }

            // Reached with -1 when the user is missing and creation was not requested.
            if (id == -1)
                throw new Exception("Cannot find user " + userName);

            // Either the looked-up ID or the ID of the newly created user.
            return id;
        }

        /// <summary>
        /// Login using connection parameters
        /// </summary>
        /// <param name="userName">User to connect with</param>
        /// <param name="password">User's password</param>
        /// <param name="respositoryName">Name of repsoitory to connect to</param>
        /// <returns>True if login was successful, false otherwise</returns>
        public bool Login(string userName, string password, string respositoryName)
        {
            // Login either returns true or throws; the catch below rethrows.
            bool retCode = true;

            try
            {
                ELOIXConfig config = new ELOIXConfig();
                config.UserName = userName;
                config.Password = password;
                // Includes the machine name, so sessions from different hosts carry different
                // application IDs.
                config.ApplicationID = "ECMMigrator - " + Environment.MachineName;
                config.IndexServerURL = respositoryName;
                
                // Kept only once the login succeeded, so a failed login is tried again on next use.
                ELOIXWrapper ixWrapper = new ELOIXWrapper(config);
                // Login runs before the field is assigned, so a failure leaves m_ixWrapper null
                // and the next IXWrapper access tries again.
                ixWrapper.Login();
                m_ixWrapper = ixWrapper;

                // First call on the new session; it logs the licensee for the run.
                log.InfoFormat("Licensee: {0}", m_ixWrapper.GetLicenseeName());
                // Stores the version string that GetMajorVersion and LookupUserName rely on.
                m_version = m_ixWrapper.GetIXVersion();
                log.InfoFormat("IX-Version: {0}", m_version);
            }
            catch (Exception ex)
            {
                retCode = false;
                throw ex;
            }

            // Only reached after a successful login.
            return retCode;
        }

        /// <summary>
        /// Return the Object ID of the last node
        /// </summary>
        /// <param name="repositoryPath">Repository path</param>
        /// <returns></returns>
        public string LookupRepositoryPath(string repositoryPath)
        {
            // Like CreateRepositoryPath, the path's first character is its delimiter; nothing is
            // created here.
            return IXWrapper.LookupRepositoryPath(repositoryPath, repositoryPath.Substring(0, 1));
        }

        /// <summary>
        /// Move source object to target object
        /// </summary>
        /// <param name="objectID">Source object</param>
        /// <param name="targetID">Target object</param>
        /// <returns>Boolean value indicating success or failure</returns>
        public bool MoveObject(int objectID, int targetID)
        {
            // Any exception, including a failed login, makes this false instead of being thrown.
            bool retCode = false;
            try
            {
                // IDs are passed to the wrapper as decimal strings.
                IXWrapper.MoveObject(objectID.ToString(), targetID.ToString());
                retCode = true;
            }
            catch (Exception ex)
            {
                // Logged and swallowed; callers must check the return value.
                m_logger.Error("ELOIXProvider::MoveObject() error occured: ", ex);
            }
            // True only when the wrapper call returned without throwing.
            return retCode;
        }

        /// <summary>
        /// Polls the current connection to ensure it is still available
        /// </summary>
        public void PollConnection()
        {
            // On the first call this also performs the login.
            IXWrapper.CheckConnection();
        }

        /// <summary>
        /// Set new string delimiter for file list construction
        /// </summary>
        /// <param name="delimChar">delimiter to use</param>
        public void SetDelimiter(string delimChar)
        {
            // Affects only GetDelimiter callers; StoreDocument builds paths with
            // ELOIXWrapper.ELODelimiter.
            m_delimiter = delimChar;
        }

        /// <summary>
        /// Store file in eLO repository with provided metadata
        /// </summary>
        /// <param name="eloObject">File to store in IS</param>
        /// <returns>generated guid</returns>
        public string StoreDocument(IELOObject eloObject, ExpressionDictionary dic = null)
        {
            //serially convert eloObject!
            // Logs in first unless the export provider stores the document, which needs no login.
            ELOStructureGenerator structureGenerator = new ELOStructureGenerator(m_storeProvider == null ? IXWrapper : m_ixWrapper);

            // Passed as null into the store parameters.
            Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOTransferStatus state = null;

            // Delegation happens before any structure or keyword handling, so none of the steps
            // below run for the export format.
            if (m_storeProvider != null)
                return m_storeProvider.StoreDocument(eloObject);

            // The check avoids building debug output when debug logging is off.
            if (m_logger.IsDebugEnabled)
				m_logger.DebugFormat("ELOIXProvider::StoreDocument() entering");

            // Filled by the Index Server store call and returned.
            string guid = string.Empty;
            // Set when any folder in the generated structure gets the object's keywording; used
            // below to decide whether the document keeps its keys.
            bool attachKeywords = false;
            // Collects the ID of the created parent folder or folders; the first entry becomes the
            // document's parent when none is set.
            List<string> returnedPaths = new List<string>();
            string lastSubPath = string.Empty;

            // With no structures, the document is stored under its existing ParentID.
            if (eloObject.Structures.Count > 0)
            {
                if (m_logger.IsInfoEnabled)
                    m_logger.InfoFormat("Creating structure information ...");

                // The structure generator is used when at least one element asks for keywording;
                // otherwise each structure is created as a plain path in the else branch.
                if (eloObject.Structures.Where(i => i.Elements.Count(e => e.ApplyKeywording) > 0).Count() > 0) {
                    // Root of a merged tree holding every structure of the object.
                    var elements = new ELOStructureElementCollection();
                    // Marks the first structure, whose leaf element is typed Sord; the leaves of
                    // later structures are typed Folder.
                    bool first = true;
                    foreach (RepositoryStructure structure in eloObject.Structures) {
                        // Current level of the tree while walking one structure; starts at the
                        // root for each structure.
                        var itemLst = (System.Collections.ObjectModel.Collection<ELOStructureElement>)elements;
                        ELOStructureElement sElem;
                        // Each element is one path level; the walk goes one level deeper per
                        // element.
                        foreach (RepositoryStructureElement element in structure.Elements) {
                            string name = element.DisplayName;

                        // Names are matched case-insensitively, so "Archive" and "archive" at the
                        // same level share one node.
                        var existingElement = default(ELOStructureElement);
                        foreach (ELOStructureElement sElement in itemLst)
                        {
                            if (string.Compare(sElement.Value, name, true) == 0)
                            {
                                existingElement = sElement;
                                break;
                            }
                        }

                        // A new node takes its settings from the current element.
                        if (existingElement == null)
                        {
                            existingElement = new ELOStructureElement();
                            existingElement.Value = name;
                            existingElement.SortMode = element.SortMode;
                            // Tag holds whether this folder gets keywording; the event handlers
                            // below cast it to bool.
                            existingElement.Tag = element.ApplyKeywording;
                            existingElement.IsValueExpression = false;
                            existingElement.AlwaysNew = element.AlwaysNew;
							itemLst.Add(existingElement);
						}
						else
						{
							// For a shared node, the last structure's AlwaysNew wins while
							// keywording is kept once any structure requested it.
							existingElement.AlwaysNew = element.AlwaysNew;
							existingElement.Tag = (bool)existingElement.Tag || element.ApplyKeywording;
						}
                        
                        // A keyworded folder uses the document's mask and switches on the strip
                        // rule for document keys further down.
                        if ((bool)existingElement.Tag) {
							existingElement.MaskId = eloObject.MaskName;
							attachKeywords = true;
						}

						// Descend so the next element is placed under this node.
						itemLst = existingElement.Children;
                    }

                    // Appended under the last element of the structure; for structures "A/B" and
                    // "a/C" the tree is A with children B and C, each holding one leaf.
                    sElem = new ELOStructureElement();
                    if (first)
                    {
                        sElem.Type = StructureElementType.Sord;
                    }
                    else
                    {
                        sElem.Type = StructureElementType.Folder;
                    }
                    itemLst.Add(sElem);

                    first = false;
                }

                // Runs for each generated folder before check-in and copies the document's keys
                // onto keyworded folders.
                structureGenerator.BeforeCheckin += delegate(ELOStructureElementContext ctx)
                {
                    var tag = (bool)ctx.Element.Tag;
                    var targetSord = ctx.TargetSord;
                    if (tag) {
                        // Mask definition of the document's mask, read from the wrapper's mask
                        // cache.
                        var dType = m_ixWrapper.MaskCache[eloObject.MaskName];
                        var keyL = new List<EloixClient.IndexServer.ObjKey>();
                        // Never cleared, so every keyworded folder is flagged for check-in.
                        bool needsCheckin = true;
                        // Existing keys of the folder are kept and updated in place.
                        if (targetSord.objKeys != null)
                            keyL.AddRange(targetSord.objKeys);

						// The folder is moved onto the document's mask when it uses another one,
						// so the key indexes below fit.
						if (targetSord.maskName != eloObject.MaskName) {
							targetSord.maskName = eloObject.MaskName;
							targetSord.mask = dType.Number;
						}

                        foreach (string key in eloObject.Keys.Keys) {
                            var targetKey = default(EloixClient.IndexServer.ObjKey);
                            var val = eloObject.Keys[key].Value;
                            // Key names are compared case-insensitively with the folder's existing
                            // keys.
                            foreach (var currkey in keyL) {
                                if (string.Compare(currkey.name, key, true) == 0) {
                                    targetKey = currkey;
                                    break;
                                }
                            }

                            // A key missing on the folder is added only when the mask has a line
                            // of that name; keys not on the mask are skipped.
                            if (targetKey == null) {
                                var dKey = default(ELODocMaskLine);
                                foreach (var mKey in dType.Lines) {
                                    if (string.Compare(mKey.Name, key, true) == 0) {
                                        dKey = mKey;
                                        break;
                                    }
                                }
                                if (dKey != null) {
                                    // The mask line index becomes the key ID so the value lands in
                                    // the right field.
                                    targetKey = new EloixClient.IndexServer.ObjKey() { name = key, id = dKey.Index };
                                    keyL.Add(targetKey);
                                }
                            }

                            if (targetKey != null)
                                targetKey.data = new string[] { val };
                        }

                        targetSord.objKeys = keyL.ToArray();
						// OR keeps a check-in already requested elsewhere for this folder.
						ctx.NeedsCheckin |= needsCheckin;
                    }
                };
                    
                // Runs after a folder is checked in; map data needs the folder's object ID, which
                // exists only after check-in.
                structureGenerator.AfterCheckin += delegate(ELOStructureElementContext ctx) {
					if ((bool)ctx.Element.Tag)
					{
						var keys = new List<Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELOKeyValue>();
						// Only keys flagged as map fields go to the map table; the rest were
						// written as object keys above.
						foreach (var keyVal in eloObject.Keys.Where(i => i.Value.MapField))
						{
							keys.Add(new Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELOKeyValue() { Key = keyVal.Value.Name, Value = keyVal.Value.Value });
						}
						
						if (keys.Count > 0)
						{
							// The folder's object ID is looked up from the GUID of the checked-in
							// sord.
							var id = IXWrapper.GetSordID(ctx.TargetSord.guid);
							var data = new Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELOMapData("objekte", id.ToString());
							data.KeyValues = keys.ToArray();
							// Written to the map table named "objekte", keyed by the object ID.
							IXWrapper.WriteMap(data);
						}
					}
				};
                // Set from the generator after it has created the tree.
                string lastPath = null;
                // Creates or finds every folder in the tree, firing the two handlers above, with
                // the expression dictionary passed through.
                structureGenerator.Generate(elements, dic);
                // Only one ID is collected in this branch, so it becomes the parent if the object
                // has none.
                lastPath = structureGenerator.GetParentId();
                returnedPaths.Add(lastPath);
                
            }
            else
            {
                // Each structure is created as its own path, and the IDs are kept in order.
                foreach (RepositoryStructure structure in eloObject.Structures)
                {
                    List<string> sortModes = new List<string>();
                    string flags = string.Empty;
                    string tempShort = string.Empty;
                    // One sort mode per element, as its integer value.
                    for (int i = 0; i < structure.ElementCount; i++)
                    {
                        sortModes.Add(((int)structure[i].SortMode).ToString());
                    }

                    // Paths and flags here use the wrapper's delimiter, not m_delimiter.
                    string delim = ELOIXWrapper.ELODelimiter;
                    if (sortModes.Count > 0)
                    {
                        // Flags start with the delimiter: with delimiter d and sort modes 1 and 3,
                        // flags become d+"1"+d+"3".
                        flags = delim + string.Join(delim, sortModes.ToArray());
                    }
                    // The delimiter-joined path; CreateRepositoryPath treats its first character
                    // as the delimiter.
                    tempShort = structure.ToString(delim);
			
                    // Creates any missing folders and returns the last folder's ID.
                    string parentID = CreateRepositoryPath(tempShort, flags);
                    returnedPaths.Add(parentID);
                    // Only the first structure's path is kept here.
                    if (lastSubPath == string.Empty)
                    {
                        lastSubPath = tempShort;
                    }

                    if (m_logger.IsInfoEnabled)
                    {
                        m_logger.InfoFormat("Creating structure '{0}' ...", structure.ToString(delim));
                        m_logger.InfoFormat("ParentID := {0}", parentID);
                    }
                }
            }

            // parameterize checkin
            if (eloObject.ParentID == string.Empty)
            {
                // Used only when the caller gave no parent; a preset ParentID wins.
                eloObject.ParentID = returnedPaths[0]; // level 1 best choice to attach keys
            }
            // Logs the parent in effect, whether preset or just assigned.
            m_logger.InfoFormat("New ParentID set to {0}", eloObject.ParentID);
            }

            // Decides whether the document keeps its own keys and mask.
            bool stripKeywording = false;
            // Never removes document keywording in every case.
            if (eloObject.MigrationProfile.KeywordingHandling == KeywordingHandling.Never)
            {
                stripKeywording = true;
            }
            else if (eloObject.MigrationProfile.KeywordingHandling == KeywordingHandling.IfNoFolderKeywording & attachKeywords)
            {
                // With this mode, keys are stripped only when a folder above already got the
                // keywording.
                stripKeywording = true;
            }

            if (stripKeywording)
            {
                // Clearing keys and mask here happens before the script event below, so a script
                // can still set keys.
                eloObject.Keys.Clear();
                eloObject.MaskName = string.Empty;
            }

            // prepare document
            ELOStoreDocumentParameters parameters = null;
            // The script sees the object after structures and key stripping, and can change it
            // before the check-in values are read.
            if (HasScript)
            {
                CallScriptEvent(ScriptEvent.BeforeCheckinDocument, new object[] { eloObject });
            }

            // Keys are read only now so any change made by the script is included.
            List<string> keyNames = new List<string>();
            List<string> keyValues = new List<string>();
            var mapData = new List<ELOKeyValue>();
            foreach (var sKey in eloObject.Keys)
            {
                // Map-field keys are written to the map table after the store, using the new
                // object's ID.
                if (sKey.Value.MapField)
                {
                    mapData.Add(new ELOKeyValue { Key = sKey.Value.Name, Value = sKey.Value.Value });
                }
                else
                {
                    // Names and values go into parallel lists, so the nth name matches the nth
                    // value.
                    keyNames.Add(sKey.Value.Name);
                    keyValues.Add(sKey.Value.Value);
                }
            }

            // The alternate file name, when set, is what is passed as the name; the content is
            // still read from FileName below.
            parameters = new ELOStoreDocumentParameters(
                string.IsNullOrEmpty(eloObject.AltFileName) ? eloObject.FileName : eloObject.AltFileName,
                string.Empty,
                eloObject.Short,
                eloObject.Memo,
                eloObject.IDate,
                eloObject.XDate,
                eloObject.MaskName,
                keyNames.ToArray(),
                keyValues.ToArray(),
                eloObject.ParentID,
                string.Empty,
                state);

                // A separate full text file or text means the server's own indexing is switched
                // off and the text is written to the full text directory after the store.
                var hasFTFileName = !String.IsNullOrEmpty(eloObject.FullTextFileName);
                var hasFTContent = !String.IsNullOrEmpty(eloObject.FullTextContent);
                // Either source is enough to switch indexing off.
                if (hasFTFileName || hasFTContent)
                {
                    parameters.FullText = false; //deactivate fulltext indexing
                }
                else
                    parameters.FullText = eloObject.FullText;

            // The expiry date is set only when given, so otherwise the parameters' default stays.
            if (eloObject.ExpiryDate.HasValue)
                parameters.ExpiryDate = eloObject.ExpiryDate;

            // A negative UserID leaves the owner to the default.
            if (eloObject.UserID >= 0)
                parameters.UserID = eloObject.UserID.ToString();

            // Lets a key carry several values as the wrapper handles them.
            parameters.KeywordingMultiDataValues = true;
            // Asks the store call to build the checksum that is copied to the object further down.
            parameters.BuildCheckSum = true;

            // only checkin if file exists - else raise error
            if (!File.Exists(eloObject.FileName))
                throw new FileNotFoundException("Cannot find document file: " + eloObject.FileName, eloObject.FileName);

            // only checkin if file is not of length zero
            if (new FileInfo(eloObject.FileName).Length == 0)
                throw new Exception($"File {eloObject.FileName} is empty. Cannot upload empty files to ELO");

            // store document in ELO
            using (var fileStream = File.OpenRead(eloObject.FileName))
            {
                // The stream stays open only for the store call and is closed by the using block
                // right after.
                parameters.DocFileStream = fileStream;
                // Uses the live session; the document's GUID is returned.
                guid = IXWrapper.StoreDocument(parameters);
            }

            // Runs only when map-field keys survived stripping and the script.
            if (mapData.Count > 0)
            {
                // write keyvalue data to correct table!
                var id = IXWrapper.GetSordID(guid);
                // Same "objekte" map table as for keyworded folders.
                var data = new Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELOMapData("objekte", id.ToString());
                data.KeyValues = mapData.ToArray();
                IXWrapper.WriteMap(data);
            }

            // Notes are written after the document exists, because each note is created on its
            // GUID.
            if (eloObject.Notes.Count > 0)
            {
                if (log.IsInfoEnabled)
                    log.InfoFormat("Found {0} EloNotes in elobject...", eloObject.Notes.Count);

                // write notes
                foreach (ELONote note in eloObject.Notes)
                {
                    // A failing note is logged and skipped, so the document and the other notes
                    // are still stored.
                    try
                    {
                        var objNote = IXWrapper.CreateNote(guid);
                        objNote.Type = NoteType.Normal;
                        objNote.Text = note.Text;

                        if (!string.IsNullOrEmpty(note.UserID))
                        {
                            try
                            {
                                // May create the user when the migration profile allows it; throws
                                // when the user is not found and creation is off.
                                var id = LookupUserName(note.UserID, eloObject.MigrationProfile.CreateUsers);
                                objNote.UserID = id;
                                ((EloixClient.IndexServer.Note)objNote).ownerName = note.UserID;
                            }
                            catch (Exception ex)
                            {
                                // When the user cannot be resolved, the note keeps the default
                                // author and the source user ID is appended to its text after a
                                // separator line.
                                objNote.Text += "\r\n\r\n______________________________________________\r\n" + note.UserID; //Autor is email address
                            }
                        }
                        // Without a date, the note keeps the date given by CreateNote.
                        if (note.Date.HasValue)
                            objNote.Date = note.Date.Value;


                        // Each note is written with its own call.
                        IXWrapper.WriteNote(objNote);
                    }
                    catch (Exception ex)
                    {
                        log.Error($"Error writing note {guid} for object {note.SourceID}: ", ex);
                    }
                }
            }

            // set CheckSum
            eloObject.MD5CheckSum = parameters.MD5CheckSum;

            // The script sees the object with its checksum set.
            if (HasScript)
            {
                CallScriptEvent(ScriptEvent.AfterCheckinDocument, new object[] { eloObject });
            }

            // write fulltext
            if ((hasFTFileName || hasFTContent) && !String.IsNullOrEmpty(m_connectionProfile.FullTextDirectory))
            {
                // The work version supplies the numeric document ID used for the file name.
                var doc = IXWrapper.GetDocumentWorkVersion(guid);
                string tempFullText = m_connectionProfile.FullTextDirectory;
                // The ID is written in lowercase hex: document ID 255 gives "ff.txt".
                tempFullText = Path.Combine(tempFullText, doc.DocumentID.ToString("x") + ".txt");
                if (m_logger.IsInfoEnabled)
                {
                    m_logger.InfoFormat("Writing fulltext information to {0}...", tempFullText);
                }

                if (hasFTFileName)
                {
                    // File.Copy without overwrite throws if the target file already exists.
                    File.Copy(eloObject.FullTextFileName, tempFullText);
                }
                else if (hasFTContent)
                {
                    // Inline full text is written as UTF-8; a file source takes priority over
                    // inline text.
                    File.WriteAllText(tempFullText, eloObject.FullTextContent, Encoding.UTF8);
                }
            }

            if (m_logger.IsDebugEnabled)
                m_logger.DebugFormat("ELOIXProvider::StoreDocument() leaving");

            // Either the GUID from the Index Server or, for the export format, the value from the
            // other store provider.
            return guid;
        }

        
        /// <summary>
        /// Calls a server-side registered function that updates keywording for one object, passing
        /// the object ID, its short name and the key/value pairs.
        /// </summary>
        public void UpdateKeywordingRegisteredFunction(string objId, string objshort, System.Collections.Generic.Dictionary<string, string> dicObjKeys)
        {
            object[] args = new object[3]; 
            // Each entry becomes a two-item array [key, value]; an empty dictionary sends an empty
            // list.
            List<object> parm = new List<object>(); 
            string rfName = "RF_updateKeywording";

            foreach (var item in dicObjKeys)
            {
                parm.Add(new object[] { item.Key, item.Value });
            }

            args[0] = objId;
            args[1] = objshort;
            args[2] = parm.ToArray();
            // The arguments array is converted into the Index Server's Any type for the call.
            EloixClient.IndexServer.Any funcArgs = EloixClient.IndexServer.AnyToObject.fromObject(args);

            try
            {
                // Runs on the server; any failure is logged and rethrown.
                this.IndexServer.executeRegisteredFunction(rfName, funcArgs);
            }
            catch (System.Exception e)
            {
                if (log.IsErrorEnabled) log.Error("Error while calling remote function " + rfName + ": ", e);
                throw;
            }
        }

        /// <summary>
        /// Store Mask information into IS
        /// </summary>
        /// <param name="keyForm">Keywording form to store</param>
        public void WriteKeywordingForm(KeywordingForm keyForm)
        {
            // Creates a keywording mask from the form or adds missing lines to an existing one,
            // then writes the mask ID back into keyForm.ID.
            if (m_logger.IsDebugEnabled)
            {
                m_logger.DebugFormat("ELOIXWrapper::WriteMask() entering");
            }

            // Stays non-null only while a mask is checked out and not yet checked in; the finally
            // block relies on this.
            EloixClient.IndexServer.DocMask docMask = null;
            try
            {
                lock (this.IndexServer)
                {
                    // An existing mask is checked out locked, so its check-in must unlock it; a
                    // new mask needs no unlock.
                    var zLock = EloixClient.IndexServer.LockC.YES;

                    //lookup mask name and load existing mask or create new one!
                    keyForm.ID = LookupMaskName(keyForm.FormName);
                    // -1 is LookupMaskName's not-found result; other lookup errors are thrown.
                    if (keyForm.ID == -1)
                    {
                        // A new mask cannot be created without a name.
                        if (string.IsNullOrEmpty(keyForm.FormName))
                        {
                            // throw exception
                            throw new ArgumentException("Missing docMask.Name value. DocMask must have at least a name");
                        }

                        //create new mask
                        docMask = IndexServer.createDocMask(null);
                        // A freshly created mask was never locked, so check-in must not unlock.
                        zLock = EloixClient.IndexServer.LockC.NO;
                    }
                    else
                    {
                        //reload existing mask to make changes
                        int maskID = keyForm.ID;
                        // All member data is loaded and the mask is locked so lines can be added.
                        docMask = IndexServer.checkoutDocMask(maskID.ToString(), EloixClient.IndexServer.DocMaskC.mbAll, EloixClient.IndexServer.LockC.YES);
                        foreach (EloixClient.IndexServer.DocMaskLine maskLine in docMask.lines)
                        {
                            // Form elements matching an existing line's key take that line's ID,
                            // marking them as already present; missing matches give null.
                            var formElement = keyForm.FormElements[maskLine.key];
                            if (formElement != null)
                            {
                                // Elements whose Index stays -1 are treated as new lines below.
                                formElement.Index = maskLine.id;
                            }
                        }
                    }

                    // prepare inserting of new lines
                    ArrayList newDocMaskLines = new ArrayList();
                    // New line IDs continue after the existing count: with 3 existing lines, two
                    // new elements get IDs 3 and 4.
                    int nextID = docMask.lines != null ? docMask.lines.Length : 0;
                    foreach (KeywordingFormElement maskElement in keyForm.FormElements)
                    {
                        // Only elements not matched to an existing line are added; existing lines
                        // are left unchanged.
                        if (maskElement.Index == -1)
                        {
                            EloixClient.IndexServer.DocMaskLine newDocMaskLine = new EloixClient.IndexServer.DocMaskLine();
                            newDocMaskLine.id = nextID++;
                            newDocMaskLine.key = maskElement.Name;
                            newDocMaskLine.name = maskElement.Caption;
                            newDocMaskLine.readOnly = maskElement.ReadOnly;
                            newDocMaskLine.hidden = !maskElement.Visible;
                            // The ACL entry is added only on major version 7 or higher; each call
                            // reuses the version string read at login.
                            if (GetMajorVersion() >= 7) //OPTIONAL - Add this three lines for elo 7
                            {
                                newDocMaskLine.aclItems = new EloixClient.IndexServer.AclItem[1];
                                newDocMaskLine.aclItems[0] = new EloixClient.IndexServer.AclItem();
                                newDocMaskLine.aclItems[0].id = 9999;
                                newDocMaskLine.aclItems[0].type = 0;
                                newDocMaskLine.aclItems[0].access = 0x77FFFFFF;
                            }

                            // Collected first so the new line array can be sized once.
                            newDocMaskLines.Add(newDocMaskLine);
                        }
                    }

                    // add new lines
                    docMask.name = keyForm.FormName;
                    int maskCount = docMask.lines == null ? 0 : docMask.lines.Length;
                    // Existing lines come first, then new ones, keeping their IDs in order.
                    EloixClient.IndexServer.DocMaskLine[] maskLines = new EloixClient.IndexServer.DocMaskLine[maskCount + newDocMaskLines.Count];
                    if (docMask.lines != null)
                    {
                        docMask.lines.CopyTo(maskLines, 0);
                    }
                    // Copies the new lines after the existing ones.
                    newDocMaskLines.CopyTo(maskLines, maskCount);
                    docMask.lines = maskLines;

                    //checkin mask
                    var aZ = EloixClient.IndexServer.DocMaskC.mbAll;
                    // The returned ID is written back to the form, so a new mask's caller learns
                    // its ID.
                    keyForm.ID = IndexServer.checkinDocMask(docMask, aZ, zLock);
                    // Marks the check-in as done so the finally block does not unlock again.
                    docMask = null;
                }
            }
            catch (Exception ex)
            {
                // Logged here, then rethrown.
                m_logger.Error("ELOIXWrapper::WriteMask() error occured: ", ex);
                throw ex;
            }
            finally
            {
                // Only non-null when checkin above did not complete; only releases the lock, so a
                // checked-out mask is not left locked on the server and none of the changes made
                // above are written. Errors are swallowed so they do not hide the original exception.
                if (docMask != null)
                {
                    // Uses the same lock as the main block for the unlock call.
                    lock (this.IndexServer)
                    {
                        try
                        {
                            // Only unlocks; the lines added above are not written.
                            IndexServer.checkinDocMask(docMask, EloixClient.IndexServer.DocMaskC.mbOnlyUnlock, EloixClient.IndexServer.LockC.YES);
                        }
                        catch
                        {
                            //Ignore error - not important
                        }
                    }
                }
            }

            // Reached only when no exception was thrown.
            m_logger.DebugFormat("ELOIXWrapper::WriteMask() leaving");
        }
        #endregion
    }
}
