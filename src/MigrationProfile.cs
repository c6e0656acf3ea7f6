/*
 * Serializable bag of settings for one migration, held almost entirely in plain get/set properties
 * with no validation. The only behaviour is resolving RefProfileId into another profile. That
 * resolution goes through Parent, the owning MigrationProfileCollection, which sets and clears the
 * link as profiles enter and leave it. MigrationJobCoordinator uses the resolved profile in place
 * of this one when building a runner.
 */
using System;
using System.Drawing.Drawing2D;

namespace Belveza.ECM.Migration.Common
{
	[Serializable]
	public class MigrationProfile
	{
		/// <summary>
		/// String fields initialised to string.Empty never start as null; those without an
		/// initialiser, such as _script, _orderBy or _fileName, start null.
		/// </summary>
		private string _arcName = string.Empty;
		private string _addConfigXml;
		private bool _clipTiffPages = false;
		private bool _clipJpegPages = false;
		/// <summary>
		/// Each instance gets a new Guid, which MigrationProfileCollection's Guid indexer and other
		/// profiles' RefProfileId refer to.
		/// </summary>
		private Guid _id = Guid.NewGuid();
		/// <summary>
		/// Defaults to 80 and is stored exactly as set.
		/// </summary>
		private int _clipJpegQuality = 80;
		private ClipTiffHandling _clipTiffHandling = ClipTiffHandling.ReplaceImageWithErrorPage;
		/// <summary>
		/// Collection members start as empty, non-null instances; their setters replace the
		/// instance as given.
		/// </summary>
		private ConverterDefinitionCollection _converters = new ConverterDefinitionCollection();
		private bool _convertToPDF = false;
		private bool _createUsers = false;
		private ConnectionProfile _connectionprofile;
		private string _docFileEndorsedDir;		
		private string _expiryDate;
		private FieldMappingCollection _fieldMappings = new FieldMappingCollection();
		private string _fileName;

		/// <summary>
		/// Fulltext starts enabled, and KeywordingHandling below starts at Always.
		/// </summary>
		private bool _fulltext = true;

		private KeywordingHandling _keywordingHandling = KeywordingHandling.Always;
		/// <summary>
		/// Holds the construction time until a caller sets it; no member here updates it.
		/// </summary>
		private DateTime _lastmodified = DateTime.Now;
		private string _lastmodifiedBy;
		private int _lastdocid;
		private bool _linkDocuments;
		/// <summary>
		/// Excluded from serialization, so a deserialized profile has no parent until a collection
		/// inserts it again, and GetRefProfile needs that parent.
		/// </summary>
		[NonSerialized]
		private MigrationProfileCollection _parent;
		private string _short = string.Empty;
		private string _orderBy;
		private string _maskName = string.Empty;
		private string _memo = string.Empty;
		private MigrationTaskCollection _migrationTasks = new MigrationTaskCollection();
		private ELOMigrationProfileType _type;
		private ProfileParameterCollection _parameters = new ProfileParameterCollection();
		private bool _skipKeywording = false;
		private string _uniqueidentifier = string.Empty;
		private string _idate = string.Empty;
		/// <summary>
		/// Guid.Empty means no referenced profile.
		/// </summary>
		private Guid _refProfileId = Guid.Empty;
		private string _sqlWhere = string.Empty;
		private string _xdate = string.Empty;

		private RepositoryStructureCollection _structures = new RepositoryStructureCollection();

		private string _script;
        private string _userNameID;

		public string AddConfigXml
		{
			get
			{
				return this._addConfigXml;
			}
			set
			{
				this._addConfigXml = value;
			}
		}

		public string ArcName
		{
			get
			{
				return this._arcName;
			}
			set
			{
				this._arcName = value;
			}
		}

		public bool SkipKeywording
		{
			get
			{
				return this._skipKeywording;
			}
			set
			{
				this._skipKeywording = value;
			}
		}

		public Guid ID
		{
			get
			{
				return this._id;
			}
			set
			{
				this._id = value;
			}
		}

		public bool ClipTiffPages
		{
			get
			{
				return this._clipTiffPages;
			}
			set
			{
				this._clipTiffPages = value;
			}
		}

		public bool ClipJpegPages
		{
			get
			{
				return this._clipJpegPages;
			}
			set
			{
				this._clipJpegPages = value;
			}
		}

		public int ClipJpegQuality
		{
			get
			{
				return this._clipJpegQuality;
			}
			set
			{
				this._clipJpegQuality = value;
			}
		}

		public ClipTiffHandling ClipTiffHandling
		{
			get
			{
				return this._clipTiffHandling;
			}
			set
			{
				this._clipTiffHandling = value;
			}
		}

		public ConnectionProfile ConnectionProfile
		{
			get
			{
				return this._connectionprofile;
			}
			set
			{
				this._connectionprofile = value;
			}
		}

		public ConverterDefinitionCollection Converters
		{
			get
			{
				return this._converters;
			}
			set
			{
				this._converters = value;
			}
		}

		public bool ConvertToPDF
		{
			get
			{
				return this._convertToPDF;
			}
			set
			{
				this._convertToPDF = value;
			}
		}

		public bool CreateUsers
		{
			get
			{
				return this._createUsers;
			}
			set
			{
				this._createUsers = value;
			}
		}

		public string DocFileEndorsedDir
		{
			get
			{
				return this._docFileEndorsedDir;
			}
			set
			{
				this._docFileEndorsedDir = value;
			}
		}

		public string ExpiryDate
		{
			get
			{
				return this._expiryDate;
			}
			set
			{
				this._expiryDate = value;
			}
		}

		public FieldMappingCollection FieldMappings
		{
			get
			{
				return this._fieldMappings;
			}
			set
			{
				this._fieldMappings = value;
			}
		}

		public string FileName
		{
			get
			{
				return this._fileName;
			}
			set
			{
				this._fileName = value;
			}
		}

		public bool Fulltext
		{
			get
			{
				return this._fulltext;
			}
			set
			{
				this._fulltext = value;
			}
		}

		public KeywordingHandling KeywordingHandling
		{
			get
			{
				return this._keywordingHandling;
			}
			set
			{
				this._keywordingHandling = value;
			}
		}

		public int LastDocID
		{
			get
			{
				return this._lastdocid;
			}
			set
			{
				this._lastdocid = value;
			}
		}

		public DateTime LastModified
		{
			get
			{
				return this._lastmodified;
			}
			set
			{
				this._lastmodified = value;
			}
		}

		public string LastModifiedBy
		{
			get
			{
				return this._lastmodifiedBy;
			}
			set
			{
				this._lastmodifiedBy = value;
			}
		}

		public bool LinkDocuments
		{
			get
			{
				return this._linkDocuments;
			}
			set
			{
				this._linkDocuments = value;
			}
		}

		/// <summary>
		/// MigrationProfileCollection sets this on insert and replace and clears it on remove,
		/// replace and clear; setting it directly bypasses that bookkeeping.
		/// </summary>
		public MigrationProfileCollection Parent
		{
			get
			{
				return this._parent;
			}
			set
			{
				this._parent = value;
			}
		}

		public ProfileParameterCollection Parameters
		{
			get
			{
				return this._parameters;
			}
			set
			{
				this._parameters = value;
			}
		}

		public string OrderBy
		{
			get
			{
				return this._orderBy;
			}
			set
			{
				this._orderBy = value;
			}
		}

		/// <summary>
		/// Setting this to another profile's ID in the same collection makes the coordinator run
		/// that profile instead.
		/// </summary>
		public Guid RefProfileId
		{
			get
			{
				return this._refProfileId;
			}
			set
			{
				this._refProfileId = value;
			}
		}

		public string Script
		{
			get
			{
				return this._script;
			}
			set
			{
				this._script = value;
			}
		}

		public string Short
		{
			get
			{
				return this._short;
			}
			set
			{
				this._short = value;
			}
		}

		public string MaskName
		{
			get
			{
				return this._maskName;
			}
			set
			{
				this._maskName = value;
			}
		}

		public MigrationTaskCollection MigrationTasks
		{
			get
			{
				return this._migrationTasks;
			}
			set
			{
				this._migrationTasks = value;
			}
		}

		public string Memo
		{
			get
			{
				return this._memo;
			}
			set
			{
				this._memo = value;
			}
		}

		public string SqlWhere
		{
			get
			{
				return this._sqlWhere;
			}
			set
			{
				this._sqlWhere = value;
			}
		}

		/// <summary>
		/// Read-only, so the structure list can be changed in place but never replaced.
		/// </summary>
		public RepositoryStructureCollection Structures
		{
			get
			{
				return this._structures;
			}
		}

		public string UniqueIdentifier
		{
			get
			{
				return this._uniqueidentifier;
			}
			set
			{
				this._uniqueidentifier = value;
			}
		}

		public ELOMigrationProfileType Type
		{
			get
			{
				return this._type;
			}
			set
			{
				this._type = value;
			}
		}

		public string IDate
		{
			get
			{
				return this._idate;
			}
			set
			{
				this._idate = value;
			}
		}

		public string XDate
		{
			get
			{
				return this._xdate;
			}
			set
			{
				this._xdate = value;
			}
		}

        public string UserNameID
        {
            get { return _userNameID; }
            set { _userNameID = value; }
        }

		/// <summary>
		/// Looks up RefProfileId in the parent collection. For example, profile A with RefProfileId
		/// equal to B.ID, both in one collection, returns B. Returns null when no reference is set
		/// or the parent has no profile with that id. Parent must be set whenever a reference is.
		/// </summary>
		public MigrationProfile GetRefProfile()
		{
			if(this.HasRefProfile())
			{
				return this._parent[this.RefProfileId];
			}
			return null;
		}

		public bool HasRefProfile()
		{
			if(!this.RefProfileId.Equals(Guid.Empty))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns UniqueIdentifier, the same key the collection's string indexer searches; it is
		/// empty by default.
		/// </summary>
		public override string ToString()
		{
			return this.UniqueIdentifier;
		}
	}
}
