/*
 * Keeps the migration tool's settings in memory and reads and writes them as one XML file under a
 * root config element. Load fills three linked collections in a fixed order: database profiles,
 * then connection profiles that refer to them by id, then migration profiles that refer to
 * connection profiles by id. Each migration profile also carries its own structures, field
 * mappings, converters and parameters. Save rebuilds the whole document from the collections and
 * writes it to a given or remembered path. FromFile loads a new instance and stores it as the one
 * GetCurrent returns.
 */
using System;
using System.Xml;
using System.IO;
using Belveza.ECM.Migration.Common;


namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// represents the CYMEVEL.Migrationconfiguration
	/// </summary>
	public class MigrationConfig
	{
		#region members
		/// <summary>
		/// stores connectionprofiles
		/// </summary>
		private ConnectionProfileCollection _connectionProfiles = new ConnectionProfileCollection();
		/// <summary>
		/// stores filename
		/// </summary>
		private string _fileName = string.Empty;
		/// <summary>
		/// stores profiles
		/// </summary>
		private MigrationProfileCollection _migrationProfiles = new MigrationProfileCollection();
		/// <summary>
		/// stores dbprofiles
		/// </summary>
		private MigrationDbProfileCollection _migrationDBProfiles = new MigrationDbProfileCollection();

		/// <summary>
		/// the last path used in an opendialog
		/// </summary>
		private string _lastSearchPath = string.Empty;

		/// <summary>
		/// the last depth used in an opendialog
		/// </summary>
		private int _lastSearchDepth = 0;

		/// <summary>
		/// the singleton instance
		/// </summary>
		private static MigrationConfig _singleton = null;

		/// <summary>
		/// the positions of forms during the last application use
		/// </summary>
		private static string _formPositionData = null;
		#endregion

		#region properities
		/// <summary>
		/// returns the collection of connectionprofiles
		/// </summary>
		public ConnectionProfileCollection ConnectionProfiles
		{
			get
			{
				// Load adds to this collection and Save writes out its contents, so profiles added
				// or removed through it are persisted on the next Save.
				return _connectionProfiles;
			}
		}
		/// <summary>
		/// returns the filename
		/// </summary>
		public string FileName
		{
			get
			{
				// Set by Load, even when the file does not exist, and by Save(string) after a
				// successful write; the parameterless Save writes back to this path.
				return _fileName;
			}
		}

		/// <summary>
		/// formpositiondata
		/// </summary>
		public string FormPositionData
		{
			set
			{
				// The backing field is static, so every MigrationConfig instance shares this value
				// and a Load on any instance overwrites it.
				_formPositionData = value;
			}
			get
			{
				return _formPositionData;
			}
		}

		/// <summary>
		/// last search path (e.g. in open directory dialog)
		/// </summary>
		public string LastSearchPath
		{
			set
			{
				// Save writes lastsearchpath only when this is not empty; Load then leaves the
				// field at whatever it held before.
				_lastSearchPath = value;
			}
			get
			{
				return _lastSearchPath;
			}
		}

		/// <summary>
		/// last search depth (e.g. in open directory dialog)
		/// </summary>
		public int LastSearchDepth
		{
			set
			{
				// Always written by Save as a decimal string and read back with Convert.ToInt32.
				_lastSearchDepth = value;
			}
			get
			{
				return _lastSearchDepth;
			}
		}

		/// <summary>
		/// returns the collection of Profiles
		/// </summary>
		public MigrationProfileCollection MigrationProfiles
		{
			get
			{
				return _migrationProfiles;
			}
		}
		
		/// <summary>
		/// returns the collection of dbprofiles
		/// </summary>
		public MigrationDbProfileCollection MigrationDbProfiles
		{
			get
			{
				return _migrationDBProfiles;
			}
		}
		#endregion
		#region methods
		/// <summary>
		/// formats a date into a string of 14 digits (yyyyMMddHHmmss)
		/// </summary>
		private static string formatDate(System.DateTime dat)
		{
			// The format has no separators and uses the invariant (Gregorian) calendar; parseDate
			// reads the same layout back.
			return dat.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// converts a string into a date
		/// expects 8 digits as date part and optionally 6 times
		/// </summary>
		private static System.DateTime parseDate(string strin)
		{
			// MinValue is the result for null or empty input and also for any length other than 8
			// or at least 14, such as a 10-character string.
			System.DateTime retVal = System.DateTime.MinValue;
			if (strin == null || strin == "")
			{
				retVal = System.DateTime.MinValue;
			}
			else if (strin.Length == 8)
			{
				// Eight digits give a date with the time at midnight.
				retVal = DateTime.ParseExact(strin, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
			}
			else if (strin.Length >= 14)
			{
				// This is the layout formatDate produces, so lastmodified values written by Save
				// are read back through this branch with their time of day.
				retVal = DateTime.ParseExact(strin, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
			}
			return retVal;
		}


		/// <summary>
		/// Loads the configfile into the MigrationConfig object. Copies the values from the file
		/// in to the object. You must call <see cref="Save"/> to write back changes made to the
		/// object.
		/// </summary>
		/// <param name="fileName">the path to the configfile</param>
		public static MigrationConfig FromFile(string fileName)
		{
			MigrationConfig conf = new MigrationConfig();
			conf.Load(fileName);
			// The singleton is replaced only after Load returns, so if Load throws, GetCurrent
			// still returns the previously loaded instance.
			_singleton = conf;
			return conf;
		}
		/// <summary>
		/// Finds a migration profile in the collection by it's identifier and it's type
		/// </summary>
		/// <param name="uniqueidentifier">the profile identifier</param>
		/// <param name="profileType">the type of the profile</param>
		/// <returns>the profile that matches the parameters</returns>
		public MigrationProfile FindMigrationProfile(string uniqueidentifier, ELOMigrationProfileType profileType)
		{
			MigrationProfile profile = null;
			// Scans in collection order and keeps the first profile that matches both type and
			// identifier; the result stays null when nothing matches.
			foreach (MigrationProfile lprofile in _migrationProfiles)
			{
				if (lprofile.Type == profileType)
				{
					// The identifier comparison ignores case, so "ABC" and "abc" match.
					if (string.Compare(uniqueidentifier, lprofile.UniqueIdentifier, true) == 0)
					{
						profile = lprofile;
						break;
					}
				}
			}
			return profile;
		}

		/// <summary>
		/// returns the last loaded config instance
		/// </summary>
		public static MigrationConfig GetCurrent()
		{
			return _singleton;
		}

		/// <summary>
		/// Re-points each connection profile's database profile and each migration profile's
		/// connection profile to the instance this config's collections hold under the same ID.
		/// References that are null are left null.
		/// </summary>
		public void RefreshObjects()
		{
			foreach (ConnectionProfile cp in _connectionProfiles)
			{
				if (cp.MigrationDbProfile != null)
				{
					cp.MigrationDbProfile = _migrationDBProfiles[cp.MigrationDbProfile.ID];
				}
			}

			foreach (MigrationProfile mp in _migrationProfiles)
			{
				if(mp.ConnectionProfile !=null)
				mp.ConnectionProfile = _connectionProfiles[mp.ConnectionProfile.ID];

			}
		}

		/// <summary>
		/// Loads the config file into the MigrationConfig object. Copies the values from the file
		/// in to the object. You must call <see cref="Save"/> to write back changes made to the
		/// object.
		/// </summary>
		/// <param name="fileName">the path to the configfile</param>
		public void Load(String fileName)
		{

			// The document is created before the existence check, but it is only filled if the
			// file exists.
			XmlDocument doc = new XmlDocument();
			// The path is stored before the existence check, so a later parameterless Save creates
			// the file at this path even if it did not exist yet.
			_fileName = fileName;

			// With no file, the method returns without reading anything, and the collections and
			// settings keep their current contents.
			if (!File.Exists(fileName))
				return;
			doc.Load(fileName);
			// The code expects a root config element. It also dereferences connectionprofiles and
			// migrationprofiles without null checks, so both must be present, while settings and
			// migrationdbprofiles may be absent.
			XmlNode config = doc.SelectSingleNode("config");
			XmlNode settings = config.SelectSingleNode("settings");
			if (settings != null)
			{
				foreach (XmlNode node in settings.ChildNodes)
				{
					string name = node.Name;
					string text = node.InnerText;
					// Setting elements with any other name are skipped.
					switch (name)
					{
						case "lastsearchpath":
							this._lastSearchPath = text;
							break;
						case "lastsearchdepth":
							// An empty or non-numeric value makes Convert.ToInt32 throw, which
							// ends the load part way through.
							this._lastSearchDepth = System.Convert.ToInt32(text);
							break;
						case "formpositiondata":
							// Writes the static field shared by all instances.
							_formPositionData = text;
							break;
					}
				}
			}

			// Database profiles are read first because the connection profile loop below resolves
			// migrationdbprofileid against this collection.
			XmlNode dnode = config.SelectSingleNode("migrationdbprofiles");
			if (dnode != null)
			{
				foreach (XmlNode profnode in dnode.ChildNodes)
				{
					MigrationDbProfile profile = new MigrationDbProfile();
					foreach (XmlNode loopnode in profnode.ChildNodes)
					{
						string InnerText = loopnode.InnerText;
						switch (loopnode.Name)
						{
							case "connectionstring":
								profile.ConnectionString = InnerText;
								break;
							case "name":
								profile.Name = InnerText;
								break;
							case "id":
								// The id must be in a Guid format that the Guid constructor
								// accepts, otherwise the load stops with an exception.
								profile.ID = new System.Guid(InnerText);
								break;
							case "provider":	
								// The provider is stored as an enum member name, which matches
								// Save writing Provider.ToString().
								profile.Provider = (MigrationDbProvider)Enum.Parse(typeof(MigrationDbProvider),InnerText);
								break;
							case "password":
								// Both encrypted and plain-text passwords are accepted; the value
								// is decrypted only when IsEncrypted recognises it.
								profile.Password = Belveza.Security.Utils.IsEncrypted(InnerText) ? Belveza.Security.Utils.DecryptPassword(InnerText) : InnerText;
								break;
							case "username":
								profile.UserName = InnerText;
								break;
						}
					}
					// Profiles are appended, and the collections are not cleared first, so loading
					// into a filled instance adds to the entries already there.
					_migrationDBProfiles.Add(profile);
				}
			}

			XmlNode connectionProfilesNode = config.SelectSingleNode("connectionprofiles");
			foreach (XmlNode profnode in connectionProfilesNode.ChildNodes)
			{
				ConnectionProfile profile = new ConnectionProfile();
				foreach (XmlNode loopnode in profnode.ChildNodes)
				{
					string InnerText = loopnode.InnerText;
					switch (loopnode.Name)
					{
						case "id":
							profile.ID = new System.Guid(InnerText);
							break;
						case "name":
							profile.Name = InnerText;
							break;
						case "arcname":
							profile.ArcName = InnerText;
							break;
						case "connectionstring":
							profile.ConnectionString = InnerText;
							break;
						case "elousername":
							profile.ELOUserName = InnerText;
							break;
						case "elopassword":
							profile.ELOPassword = Belveza.Security.Utils.IsEncrypted(InnerText) ? Belveza.Security.Utils.DecryptPassword(InnerText) : InnerText;
							break;
						case "provider":
							// Unlike the database profile provider, this provider is stored as an
							// integer and cast to the enum.
							profile.Provider = (ConnectionProvider)Convert.ToInt32(InnerText);
							break;
						case "repositoryurl":
							profile.RepositoryURL = InnerText;
							break;
						case "progid":
							profile.ProgID = InnerText;
							break;
						case "fulltextdirectory":
							profile.FullTextDirectory = InnerText;
							break;
						case "migrationdbprofileid":
							// Looks the id up in the database profiles loaded above, so the
							// connection profile holds the same instance that the database profile
							// collection holds.
							profile.MigrationDbProfile = _migrationDBProfiles[new System.Guid(InnerText)];
							break;
						case "exportdirectory":
							profile.ExportDirectory = InnerText;
							break;
						case "exportformat":
							profile.ExportFormat = (ExportFormat)System.Convert.ToInt32(InnerText);
							break;
					}
					
				}
				_connectionProfiles.Add(profile);
			}
			XmlNode migrationProfilesNode = config.SelectSingleNode("migrationprofiles");
			// Each child of migrationprofiles becomes one MigrationProfile, built from scalar
			// fields first and then from the structures, fieldmappings, converters and parameters
			// containers.
			foreach (XmlNode profnode in migrationProfilesNode.ChildNodes)
			{
				MigrationProfile profile = new MigrationProfile();

    
				// This loop also visits the container elements, such as structures and
				// fieldmappings, but their names match no case, so they are ignored here and read
				// separately below.
				foreach(XmlNode loopnode in profnode.ChildNodes)
				{
					string InnerText = loopnode.InnerText;
					switch (loopnode.Name)
					{
						case "addconfigxml":
							profile.AddConfigXml = InnerText;
							break;
						case "cliptiffpages":
							// Every boolean flag in this file uses the same rule: only "0" means
							// false, and any other text, including an empty string, means true.
							profile.ClipTiffPages = (InnerText == "0")?false:true;
							break;
						case "cliptiffhandling":
							profile.ClipTiffHandling = (ClipTiffHandling)Convert.ToInt32(InnerText);
							break;
						case "clipjpegpages":
							profile.ClipJpegPages = (InnerText == "0")?false:true;
							break;
						case "clipjpegquality":
							profile.ClipJpegQuality = System.Convert.ToInt32(InnerText);
							break;
						case "createusers":
							profile.CreateUsers = (InnerText == "0")?false:true;
							break;
						case "converttopdf":
							profile.ConvertToPDF = (InnerText == "0")?false:true;
							break;
						case "docfileendorseddir":
							profile.DocFileEndorsedDir = InnerText;
							break;
						case "id":
							profile.ID = new System.Guid(InnerText); 
							break;
						case "idate":
							profile.IDate = InnerText;
							break;
						case "connectionprofileid":
							// Resolved against the connection profiles loaded above, so this
							// profile shares the instance held in that collection.
							profile.ConnectionProfile = _connectionProfiles[new System.Guid(InnerText)];
							break;
						case "short":
							profile.Short = InnerText;
							break;
						case "memo":
							profile.Memo = InnerText;
							break;
						case "lastmodified":
							// Goes through parseDate, so an empty value or one of an unexpected
							// length becomes DateTime.MinValue.
							profile.LastModified = parseDate(InnerText);
							break;
						case "lastdocid":
							profile.LastDocID = System.Convert.ToInt32(InnerText);
							break;
						case "linkdocuments":
							profile.LinkDocuments = (InnerText == "0")?false:true;
							break;
						case "maskname":
							profile.MaskName = InnerText;
							break;
						case "type":
							profile.Type = (ELOMigrationProfileType)Convert.ToInt32(InnerText);
							break;
						case "uniqueidentifier":
							profile.UniqueIdentifier = InnerText;
							break;
						case "xdate":
							profile.XDate = InnerText;
							break;
						case "usernameid":
							profile.UserNameID = InnerText;
							break;
						case "sqlwhere":
							profile.SqlWhere = InnerText;
							break;
						case "fulltext":
							profile.Fulltext = (InnerText == "0")?false:true;
							break;
						case "refprofileid":
							// refprofileid is always written by Save, so a file written by Save
							// supplies a parseable Guid here.
							profile.RefProfileId = new Guid(InnerText);
							break;
						case "filename":
							profile.FileName = InnerText;
							break;
						case "expirydate":
							profile.ExpiryDate = InnerText;
							break;
						case "lastmodifiedby":
							profile.LastModifiedBy = InnerText;
							break;
						case "orderby":
							profile.OrderBy = InnerText;
							break;
						case "script":
							profile.Script = InnerText;
							break;
						case "keywordinghandling":
							profile.KeywordingHandling = (KeywordingHandling)Convert.ToInt32(InnerText);
							break;
						}

				}
				// Unlike fieldmappings, converters and parameters, structures is read without a
				// null check, so every migration profile element needs it; Save always writes it.
				XmlNode structuresNode = profnode.SelectSingleNode("structures");
				foreach (XmlNode structureNode in structuresNode.ChildNodes)
				{
					RepositoryStructure structure = new RepositoryStructure();
					// Index gives each element its position in the structure, in the order the
					// element children appear in the file.
					int Index = 0;
					foreach (XmlNode elementNode in structureNode.ChildNodes)
					{
						// The element text becomes a RepositoryStructureElement through an
						// explicit conversion; Save uses the reverse conversion to string.
						structure[Index] = (RepositoryStructureElement)elementNode.InnerText;
						XmlAttribute sortModeAttribute = elementNode.Attributes["sortmode"];
						XmlAttribute conditionAttribute = elementNode.Attributes["condition"];

						// GetAttribute returns an empty string for a missing attribute, so these
						// two flags are tested with IsNullOrEmpty, while sortmode and condition
						// are tested for a null attribute object.
						var applyKeywordingString = ((System.Xml.XmlElement)elementNode).GetAttribute("applykeywording");
						var alwaysNewString = ((System.Xml.XmlElement)elementNode).GetAttribute("alwaysnew");

						// A missing attribute leaves the element's default for that property in
						// place.
						if (sortModeAttribute != null)
							structure[Index].SortMode = (ElementSortMode)Convert.ToInt32(sortModeAttribute.InnerText);
						
						if (conditionAttribute != null)
							structure[Index].Condition = conditionAttribute.InnerText;

						if (!String.IsNullOrEmpty(applyKeywordingString))
						{
							structure[Index].ApplyKeywording = (applyKeywordingString == "0")?false:true;
						}

						if (!String.IsNullOrEmpty(alwaysNewString))
						{
							structure[Index].AlwaysNew = (alwaysNewString == "0") ? false : true;
						}

						Index++;
					}
					profile.Structures.Add(structure);
				}
				XmlNode mappingsNode = profnode.SelectSingleNode("fieldmappings");
				if (mappingsNode != null)
				{
					foreach (XmlNode mappingnode in mappingsNode.ChildNodes)
					{
						FieldMapping mapping = new FieldMapping();
						foreach (XmlNode maploopnode in mappingnode.ChildNodes)
						{
							string maptext = maploopnode.InnerText;
							switch (maploopnode.Name)
							{
								case "value":
									mapping.Value = maptext;
									break;
								case "targetname":
									mapping.TargetName = maptext;
									break;
								case "mapfield":
									mapping.MapField = (maptext == "0") ? false : true;
									break;
								case "type":
									try
									{
										// The type is stored by enum name, which matches Save
										// writing mapping.Type.ToString(); a name that Enum.Parse
										// rejects falls back to Text.
										mapping.Type = (ArchiveFieldType)Enum.Parse(typeof(ArchiveFieldType), maptext);
									}
									catch (Exception)
									{
										//Default value is Text
										mapping.Type = ArchiveFieldType.Text;
									}
									
									break;								
							}
						}
						profile.FieldMappings.Add(mapping);
					}
				}
				XmlNode convnode = profnode.SelectSingleNode("converters");
				if (convnode != null)
				{
					foreach (XmlNode convdefnode in convnode.ChildNodes)
					{
						ConverterDefinition def = new ConverterDefinition();
						foreach (XmlNode convloopnode in convdefnode.ChildNodes)
						{
							string convtext = convloopnode.InnerText;
							switch (convloopnode.Name)
							{
								case "converterid":
									// ConverterID and Rank are only set when their elements are
									// present. Save writes them only when they have values, so an
									// unset value stays unset after a save and reload.
									def.ConverterID = new Nullable<Guid>(new Guid(convtext));
									break;
								case "parameters":
									def.Parameters = convtext;
									break;
								case "rank":
									def.Rank = new Nullable<int>(Convert.ToInt32(convtext));
									break;
								case "sourceextension":
									def.SourceExtension = convtext;
									break;
								case "targetextension":
									def.TargetExtension = convtext;
									break;
							}
						}
						profile.Converters.Add(def);
					}
				}

				XmlNode profileparamnode = profnode.SelectSingleNode("parameters");
				if (profileparamnode != null)
				{
					foreach (XmlNode profileparamdefnode in profileparamnode.ChildNodes)
					{
						ProfileParameter para = new ProfileParameter();
						foreach (XmlNode profileparamloopnode in profileparamdefnode.ChildNodes)
						{
							string paramtext = profileparamloopnode.InnerText;
							switch (profileparamloopnode.Name)
							{
								case "name":
									para.Name = paramtext;
									break;
								case "value":
									para.Value = paramtext;
									break;
							}
						}
						profile.Parameters.Add(para);
					}
				}

				// The profile is added only after all its parts are read, so a failure part way
				// through leaves it out of the collection.
				_migrationProfiles.Add(profile);
			}
		}
		/// <summary>
		/// Saves the current configuration to the file The file path used is the <see cref="FileName"/>
		/// returned from <see cref="Load"/> function or the default filename.
		/// </summary>
		public void Save()
		{
			// Uses the path remembered by Load or by the last Save(string); it is an empty string
			// if neither has run.
			Save(_fileName);
		}

		/// <summary>
		/// Saves the current configuration to the file The file path is given to the function.
		/// </summary>
		public void Save(String fileName)
		{
			// The document is built from scratch, so elements in the existing file that Load
			// ignores are not carried over into the new file.
			XmlDocument doc = new XmlDocument();
			XmlNode config = doc.AppendChild(doc.CreateElement("config"));
			// Sections are written in the order connectionprofiles, settings, migrationprofiles,
			// migrationdbprofiles. Load finds each one by name, so this order does not matter when
			// reading.
			XmlNode cps = config.AppendChild(doc.CreateElement("connectionprofiles"));
			XmlNode settings = config.AppendChild(doc.CreateElement("settings"));
			
			if (_lastSearchPath != string.Empty)
				settings.AppendChild(doc.CreateElement("lastsearchpath")).InnerText = _lastSearchPath;

			settings.AppendChild(doc.CreateElement("lastsearchdepth")).InnerText = _lastSearchDepth.ToString();
			if (!String.IsNullOrEmpty(_formPositionData))
			{
				settings.AppendChild(doc.CreateElement("formpositiondata")).InnerText = _formPositionData;
			}
			foreach (ConnectionProfile profile in _connectionProfiles)
			{
				XmlNode profNode = cps.AppendChild(doc.CreateElement("connectionprofile"));
				profNode.AppendChild(doc.CreateElement("id")).InnerText = profile.ID.ToString();
				profNode.AppendChild(doc.CreateElement("name")).InnerText = profile.Name;
				profNode.AppendChild(doc.CreateElement("arcname")).InnerText = profile.ArcName;
				profNode.AppendChild(doc.CreateElement("elousername")).InnerText = profile.ELOUserName;
				// The ELO password is always passed through EncryptPassword, and Load uses
				// IsEncrypted to recognise it and decrypt it.
				profNode.AppendChild(doc.CreateElement("elopassword")).InnerText = Belveza.Security.Utils.EncryptPassword(profile.ELOPassword);
				profNode.AppendChild(doc.CreateElement("provider")).InnerText = ((int)profile.Provider).ToString();
				profNode.AppendChild(doc.CreateElement("repositoryurl")).InnerText = profile.RepositoryURL;
				profNode.AppendChild(doc.CreateElement("progid")).InnerText = profile.ProgID;
				profNode.AppendChild(doc.CreateElement("fulltextdirectory")).InnerText = profile.FullTextDirectory;
				profNode.AppendChild(doc.CreateElement("exportdirectory")).InnerText = profile.ExportDirectory;
				profNode.AppendChild(doc.CreateElement("exportformat")).InnerText = ((int)profile.ExportFormat).ToString();
				profNode.AppendChild(doc.CreateElement("connectionstring")).InnerText = profile.ConnectionString;
				// Without a database profile, the element is left out, and Load then leaves
				// MigrationDbProfile at its default.
				if (profile.MigrationDbProfile != null)
				{
					profNode.AppendChild(doc.CreateElement("migrationdbprofileid")).InnerText = profile.MigrationDbProfile.ID.ToString();
				}
			}
			cps = config.AppendChild(doc.CreateElement("migrationprofiles"));
			foreach (MigrationProfile profile in _migrationProfiles)
			{
				XmlNode profNode = cps.AppendChild(doc.CreateElement("migrationprofile"));
				// The four container elements are appended before the scalar fields and are
				// written even when empty. This satisfies Load, which reads structures without a
				// null check.
				XmlNode structuresNode = profNode.AppendChild(doc.CreateElement("structures"));
				XmlNode mappingsNode = profNode.AppendChild(doc.CreateElement("fieldmappings"));
				XmlNode convNode = profNode.AppendChild(doc.CreateElement("converters"));
				XmlNode paraNode = profNode.AppendChild(doc.CreateElement("parameters"));

               

				// Enum values in migration profiles are written as integers, which matches Load
				// casting them back from Convert.ToInt32.
				profNode.AppendChild(doc.CreateElement("cliptiffhandling")).InnerText = ((int)profile.ClipTiffHandling).ToString(); 
				profNode.AppendChild(doc.CreateElement("cliptiffpages")).InnerText = (profile.ClipTiffPages)?"1":"0";
				profNode.AppendChild(doc.CreateElement("clipjpegpages")).InnerText = (profile.ClipJpegPages)?"1":"0";
				profNode.AppendChild(doc.CreateElement("clipjpegquality")).InnerText = (profile.ClipJpegQuality).ToString();
				profNode.AppendChild(doc.CreateElement("converttopdf")).InnerText = (profile.ConvertToPDF)?"1":"0";
                profNode.AppendChild(doc.CreateElement("id")).InnerText = profile.ID.ToString();
				profNode.AppendChild(doc.CreateElement("idate")).InnerText = profile.IDate;
				profNode.AppendChild(doc.CreateElement("refprofileid")).InnerText = profile.RefProfileId.ToString();
                //Connectionprofile may be null during validation
                profNode.AppendChild(doc.CreateElement("connectionprofileid")).InnerText= (profile.ConnectionProfile == null ? System.Guid.Empty : profile.ConnectionProfile.ID).ToString();
				profNode.AppendChild(doc.CreateElement("createusers")).InnerText = (profile.CreateUsers)?"1":"0";
				profNode.AppendChild(doc.CreateElement("docfileendorseddir")).InnerText = profile.DocFileEndorsedDir;
				profNode.AppendChild(doc.CreateElement("short")).InnerText = profile.Short;
				profNode.AppendChild(doc.CreateElement("memo")).InnerText = profile.Memo;
				profNode.AppendChild(doc.CreateElement("lastdocid")).InnerText = profile.LastDocID.ToString();
				// formatDate gives 14 digits, which parseDate reads back including the time;
				// DateTime.MinValue is also written as 14 digits.
				profNode.AppendChild(doc.CreateElement("lastmodified")).InnerText = formatDate(profile.LastModified);
				profNode.AppendChild(doc.CreateElement("lastmodifiedby")).InnerText = profile.LastModifiedBy;
				profNode.AppendChild(doc.CreateElement("linkdocuments")).InnerText = (profile.LinkDocuments)?"1":"0";
				profNode.AppendChild(doc.CreateElement("maskname")).InnerText = profile.MaskName;
				profNode.AppendChild(doc.CreateElement("type")).InnerText = ((int)profile.Type).ToString();
				profNode.AppendChild(doc.CreateElement("uniqueidentifier")).InnerText = profile.UniqueIdentifier;
				profNode.AppendChild(doc.CreateElement("xdate")).InnerText = profile.XDate;
				profNode.AppendChild(doc.CreateElement("sqlwhere")).InnerText = profile.SqlWhere;
				profNode.AppendChild(doc.CreateElement("fulltext")).InnerText = (profile.Fulltext)?"1":"0";
                profNode.AppendChild(doc.CreateElement("filename")).InnerText = profile.FileName;
                profNode.AppendChild(doc.CreateElement("usernameid")).InnerText = profile.UserNameID;
				profNode.AppendChild(doc.CreateElement("expirydate")).InnerText = profile.ExpiryDate;
				profNode.AppendChild(doc.CreateElement("addconfigxml")).InnerText = profile.AddConfigXml;
				profNode.AppendChild(doc.CreateElement("orderby")).InnerText = profile.OrderBy;
				profNode.AppendChild(doc.CreateElement("script")).InnerText = profile.Script;
				profNode.AppendChild(doc.CreateElement("keywordinghandling")).InnerText = ((int)profile.KeywordingHandling).ToString();

				foreach (RepositoryStructure structure in profile.Structures)
				{
					XmlNode structNode = structuresNode.AppendChild(doc.CreateElement("structure"));
					// Elements are written at indexes 0 to ElementCount minus 1, matching the
					// sequential indexes Load assigns.
					for (int i = 0; i < structure.ElementCount; i++)
					{
						XmlNode elementNode = structNode.AppendChild(doc.CreateElement("element"));
						// All four attributes are always written, with applykeywording and
						// alwaysnew as "1" or "0", so Load's checks for missing attributes only
						// apply to files that Save did not write.
						elementNode.Attributes.Append(doc.CreateAttribute("sortmode")).InnerText = ((int)structure[i].SortMode).ToString();
						elementNode.Attributes.Append(doc.CreateAttribute("condition")).InnerText = structure[i].Condition;
						elementNode.Attributes.Append(doc.CreateAttribute("applykeywording")).InnerText = (structure[i].ApplyKeywording) ? "1" : "0";
						elementNode.Attributes.Append(doc.CreateAttribute("alwaysnew")).InnerText = (structure[i].AlwaysNew) ? "1" : "0";
						elementNode.InnerText = (String) structure[i];
					}
				}
				foreach (FieldMapping mapping in profile.FieldMappings)
				{
					XmlNode mapNode = mappingsNode.AppendChild(doc.CreateElement("fieldmapping"));
					mapNode.AppendChild(doc.CreateElement("targetname")).InnerText = mapping.TargetName;
					mapNode.AppendChild(doc.CreateElement("value")).InnerText = mapping.Value;
					mapNode.AppendChild(doc.CreateElement("mapfield")).InnerText = (mapping.MapField)?"1":"0";
					// The type is written by enum name, because Load parses this field with
					// Enum.Parse rather than as an integer.
					mapNode.AppendChild(doc.CreateElement("type")).InnerText = mapping.Type.ToString();
				}
				foreach (ConverterDefinition def in profile.Converters)
				{
					XmlNode defNode = convNode.AppendChild(doc.CreateElement("converter"));
					defNode.AppendChild(doc.CreateElement("parameters")).InnerText = def.Parameters;
					defNode.AppendChild(doc.CreateElement("sourceextension")).InnerText = def.SourceExtension;
					defNode.AppendChild(doc.CreateElement("targetextension")).InnerText = def.TargetExtension;
					// Rank and ConverterID are written only when they have values, matching Load,
					// which sets them only when their elements are present.
					if (def.Rank.HasValue)
						defNode.AppendChild(doc.CreateElement("rank")).InnerText = def.Rank.Value.ToString();
					if (def.ConverterID.HasValue)
						defNode.AppendChild(doc.CreateElement("converterid")).InnerText = def.ConverterID.Value.ToString();
				}


				foreach (ProfileParameter para in profile.Parameters)
				{
					XmlNode paraDefNode = paraNode.AppendChild(doc.CreateElement("parameter"));
					paraDefNode.AppendChild(doc.CreateElement("name")).InnerText = para.Name;
					paraDefNode.AppendChild(doc.CreateElement("value")).InnerText = para.Value;

				}
			}

			cps = config.AppendChild(doc.CreateElement("migrationdbprofiles"));
			foreach (MigrationDbProfile profile in _migrationDBProfiles)
			{
        
				XmlNode profNode = cps.AppendChild(doc.CreateElement("migrationdbprofile"));
				profNode.AppendChild(doc.CreateElement("connectionstring")).InnerText = profile.ConnectionString;
				profNode.AppendChild(doc.CreateElement("id")).InnerText = profile.ID.ToString();
				profNode.AppendChild(doc.CreateElement("name")).InnerText = profile.Name;
				// An empty database password is left out entirely; any other password is stored
				// encrypted.
				if (!string.IsNullOrEmpty(profile.Password))
					profNode.AppendChild(doc.CreateElement("password")).InnerText = Belveza.Security.Utils.EncryptPassword(profile.Password);
				// Written as the enum name, unlike the connection profile provider, which is
				// written as an integer.
				profNode.AppendChild(doc.CreateElement("provider")).InnerText =  profile.Provider.ToString();
				profNode.AppendChild(doc.CreateElement("username")).InnerText = profile.UserName;
			}
			// The file is written in one call, and FileName is updated only after that call
			// returns, so a failed write keeps the previous path.
			doc.Save(fileName);
			_fileName = fileName;
		}
		/// <summary>
		/// Returns the first migration profile whose ID equals the given Guid, searching in
		/// collection order, or null when none matches.
		/// </summary>
		public MigrationProfile GetProfileById(Guid guid)
		{
			MigrationProfile retval = null;

			foreach (MigrationProfile mp in _migrationProfiles)
			{
				if (mp.ID.Equals(guid))
				{
					retval = mp;
					break;
				}
				
			}


			return retval;


		}
		#endregion
	}
}
