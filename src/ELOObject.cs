/*
 * Carries one object's metadata and collections through migration. The key, note and structure
 * collections are created with the object and exposed without setters, so callers fill them in
 * place. ExpressionParser2.Transform sets most values from a MigrationProfile, along with the
 * profile, dictionary and parser back-references. IDate is the only property whose setter has a
 * side effect.
 */
using System;
using Belveza.Parsers.Expressions;
using System.Xml.Serialization;

namespace Belveza.ECM.Migration.Common
{
	public class ELOObject : IELOObject
	{
		#region fields
		#region private
		/// <summary>
		/// Null until an expiry date is evaluated; null means no expiry date was given.
		/// </summary>
		private System.Nullable<DateTime> _expiryDate = null;
		/// <summary>
		/// Needed because _idate starts at construction time, so its value alone can't tell a
		/// default from an assigned date.
		/// </summary>
		private bool _isIDateSet = false;
		private int _maskid;
		private int _objectid;
		private int _type;
		/// <summary>
		/// Null leaves the full-text choice unset, as distinct from true or false.
		/// </summary>
		private System.Nullable<bool> _fullText;
		private string _fullTextFileName = null;
		private string _fullTextContent = null;
        private MigrationProfile _migrationProfile = null;
        private ExpressionDictionary _expressionDictionary = null;
        private ExpressionParser2 _expressionParser = null;
		#endregion
		private string _acl = string.Empty;
		private string _altFileName = string.Empty;
		private string _filename = string.Empty;
		/// <summary>
		/// Defaults to construction time; IsIDateSet reports whether it has been assigned since.
		/// </summary>
		private DateTime _idate = DateTime.Now;
		private ELOObjectKeyCollection _keys = new ELOObjectKeyCollection();
		private ELONoteCollection _notes = new ELONoteCollection();
		private string _maskname = string.Empty;
		private string _memo = string.Empty;
		private string _md5CheckSum = string.Empty;
		private string _parentid = string.Empty;
		private string _short = string.Empty;
		private RepositoryStructureCollection _structures = new RepositoryStructureCollection();
		/// <summary>
		/// Stays -1 until a user id is assigned, for example when Transform's user expression is
		/// empty or yields neither an Int32 nor a string.
		/// </summary>
		private int _userid = -1;
		/// <summary>
		/// Also defaults to construction time, but no flag records whether it was set.
		/// </summary>
		private DateTime _xdate = DateTime.Now;
		#endregion
        #region properties
		#region private
		/// <summary>
		/// The explicit interface members return the same instances as the public Keys and Notes,
		/// so changes made through either view are shared.
		/// </summary>
		ELOObjectKeyCollection IELOObject.Keys
		{
			get
			{
				return _keys;
			}
		}
		/// <summary>
		/// The ELONoteCollection is handed out typed as IELONoteCollection for callers that use the
		/// interface.
		/// </summary>
		IELONoteCollection IELOObject.Notes
		{
			get
			{
				return _notes;
			}
		}
		#endregion
		#region public
				#region IELOObject8 Members

		public string ACL
		{
			get
			{
				return _acl;
			}
			set
			{
				_acl = value;
			}
		}
		public string AltFileName
		{
			get
			{
				return _altFileName;
			}
			set
			{
				_altFileName = value;
			}
		}
		public System.Nullable<DateTime> ExpiryDate
		{
			get
			{
				return _expiryDate;
			}
			set
			{
				_expiryDate = value;
			}
		}
		public ExpressionDictionary ExpressionDictionary
		{
			get
			{
				return _expressionDictionary;
			}
			set
			{
				_expressionDictionary = value;
			}
		}
		public ExpressionParser2 ExpressionParser
		{
			get
			{
				return _expressionParser;
			}
			set
			{
				_expressionParser = value;
			}
		}
		/// <summary>
		/// Returns the filename of the eloObject document content as a physical file (image or metadata xml e.g.)
		/// </summary>
		public string FileName
		{
			get
			{
				return _filename;
			}
			set
			{
				_filename = value;
			}
		}

		public System.Nullable<bool> FullText
		{
			get
			{
				return _fullText;
			}
			set
			{
				_fullText = value;
			}
		}
		public string FullTextFileName
		{
			get
			{
				return _fullTextFileName;
			}
			set
			{
				_fullTextFileName = value;
			}
		}
		public string FullTextContent
		{
			get
			{
				return _fullTextContent;
			}
			set
			{
				_fullTextContent = value;
			}
		}
		/// <summary>
		/// A <see cref="ELOObjectKeyCollection"/> for managening this eloObject's keys and their values
		/// </summary>
		public ELOObjectKeyCollection Keys
		{
			// There is no setter, because the collection is created once per object and only its
			// contents change. Transform writes keys through the indexer, which replaces entries
			// that have the same name.
			get
			{
				return _keys;
			}
		}

		public ELONoteCollection Notes
		{
			get
			{
				return _notes;
			}
		}
		public DateTime IDate
		{
			get
			{
				return _idate;
			}
			// Every assignment marks IDate as set, even one that stores the current value.
			set
			{
				_idate = value;
				_isIDateSet = true;
			}
		}
		public bool IsIDateSet
		{
			get
			{
				return _isIDateSet;
			}
		}
		public int MaskID
		{
			get
			{
				return _maskid;
			}
			set
			{
				_maskid = value;
			}
		}

		public string MD5CheckSum
		{
			get
			{
				return _md5CheckSum;
			}
			set
			{
				_md5CheckSum = value;
			}
		}
		public string MaskName
		{
			get
			{
				return _maskname;
			}
			set
			{
				_maskname = value;
			}
		}
		public string Memo
		{
			get
			{
				return _memo;
			}
			set
			{
				_memo = value;
			}
		}

        public MigrationProfile MigrationProfile
        {
            get
            {
                return _migrationProfile;
            }
            set
            {
                _migrationProfile = value;
            }
        }
		/// <summary>
		/// Returns or sets the objects id number
		/// </summary>
		public int ObjectID
		{
			get
			{
				return _objectid;
			}
			set
			{
				_objectid = value;
			}
		}
		public string ParentID
		{
			get
			{
				return _parentid;
			}
			set
			{
				_parentid = value;
			}
		}
        /// <summary>
        /// Has no setter, like Keys; Transform adds one evaluated structure for each profile
        /// structure.
        /// </summary>
        public RepositoryStructureCollection Structures
        {
            get
            {
                return _structures;
            }
        }
		public string Short
		{
			get
			{
				return _short;
			}
			set
			{
				_short = value;
			}
		}
		public int Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}
		public int UserID
		{
			get
			{
				return _userid;
			}
			set
			{
				_userid = value;
			}
		}
		public DateTime XDate
		{
			get
			{
				return _xdate;
			}
			set
			{
				_xdate = value;
			}
		}
		#endregion
		#endregion
		#endregion
	}
}
