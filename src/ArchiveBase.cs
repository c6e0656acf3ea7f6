/*
 * Describes one source archive for migration. Subclasses supply the integrity checker and migrator
 * through the two abstract factory methods, and override whichever disk and document-id queries
 * they support. The base keeps the identity, field list, search paths, features, status and any
 * read error. Setting PreflightTable, Features, Fields, ReadException or Status raises
 * PropertyChanged so bound views can refresh; the other setters raise nothing. GetProperties uses
 * reflection over the runtime type to build a name-to-value map of selected public properties.
 */
using System;
using System.Data;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// This class encapsulates data about an archive.
	/// </summary>
	public abstract class ArchiveBase : INotifyPropertyChanged
	{
		#region Protected members
		protected string _archiveID = string.Empty;
		protected bool _canConvert = true;
		protected string _dbSystemName;
		protected string _name = string.Empty;
		protected DataTable _preflightTable;

		protected IArchiveFieldCollection _fields = new ArchiveFieldBaseCollection();
		
		protected StringCollection _searchPaths = new StringCollection();
		
		protected ArchiveFeatures _features;
		protected ArchiveStatus _status = ArchiveStatus.Unknown;
		protected Exception _readException;


		#endregion

		#region Public static type of methods

		public abstract IArchiveIntegrityChecker GetIntegrityChecker(MigrationProfile profile);

		/// <summary>
		/// A factory object creator for the migrator class.
		/// </summary>
		public abstract IArchiveMigrator GetMigrator(MigrationProfile profile);

		/// <summary>
		/// Empty in the base, so calling it on a subclass that does not override it has no effect.
		/// </summary>
		public virtual void Open()
		{

		}
		
		/// <summary>
		/// The disk methods throw NotImplementedException unless a subclass overrides them, so
		/// callers should only use them on archive types that do.
		/// </summary>
		public virtual bool CheckUsedDisks()
		{
			throw new NotImplementedException();
		}

		public virtual bool CheckUsedDisks(ref int[] missingDisks)
		{
			throw new NotImplementedException();
		}

		public virtual ArchiveDisk GetDiskInfo(int diskNumber)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The document-id queries return 0 and GetInternalFieldNames returns an empty array by
		/// default, so a subclass without overrides reports an empty id range instead of failing.
		/// </summary>
		public virtual int GetFirstDocID()
		{
			return 0;
		}

		public virtual int GetLastDocID()
		{
			return 0;
		}

		/// <summary>
		/// gets the amount of files in the specified documentid interval
		/// </summary>
		public virtual int GetDocCount(int startDocId, int endDocId, string sqlWhere)
		{
			return 0;
		}

		public virtual int[] GetUsedDiskNumbers()
		{
			throw new NotImplementedException();
		}

		public virtual string[] GetInternalFieldNames()
		{
			return new string[0];
		}


		/// <summary>
		/// Collects each readable public instance property that is either declared on the runtime
		/// type itself, including overrides there, or marked Browsable(true); any property marked
		/// Browsable(false) is skipped. For example, a subclass that overrides Name gets Name in
		/// the map, while Status, inherited unchanged from here, is left out. Each value comes from
		/// invoking the getter, so getter exceptions propagate to the caller.
		/// </summary>
		public Dictionary<string, object> GetProperties()
		{
			Dictionary<string, object> pairs = new Dictionary<string, object>();
			Type type = this.GetType();
			BindingFlags flags = BindingFlags.GetProperty |BindingFlags.Instance | BindingFlags.Public;
			foreach (PropertyInfo info in type.GetProperties(flags))
			{
				bool includeOverride = false;
				// Only the first BrowsableAttribute found is consulted.
				object[] attributes = info.GetCustomAttributes(typeof(BrowsableAttribute), true);

				if ((attributes != null) && (attributes.Length > 0))
				{
					includeOverride = ((BrowsableAttribute)attributes[0]).Browsable;
					if(!includeOverride)
						continue;
				}

				if ((info.DeclaringType.Equals(type) || includeOverride) && info.CanRead)
				{
					pairs.Add(info.Name, info.GetValue(this, null));
				}
			}

			return pairs;
		}
		#endregion

		#region Public data members

		/// <summary>
		/// Browsable(true) lets GetProperties include ArchiveID even though it is declared here in
		/// the base class and not on the subclass.
		/// </summary>
		[Browsable(true)]
		public virtual string ArchiveID
		{
			get { return _archiveID; }
			set { _archiveID = value;}
		}


		public virtual bool CanConvert
		{
			get { return _canConvert; }
			set { _canConvert = value; }
		}


        public virtual string DBSystemName
        {
            get { return _dbSystemName; }
            set { _dbSystemName = value; }
        }

		public virtual string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public virtual DataTable PreflightTable
		{
			get { return _preflightTable; }
			set 
			{ 
				_preflightTable = value;
				RaisePropertyChangedEvent("PreflightTable");
			}
		}

		/// <summary>
		/// Read-only reference that starts empty: callers change the search paths by editing this
		/// collection, and no change notification is raised.
		/// </summary>
		public StringCollection SearchPaths
		{
			get { return _searchPaths; }
		}

		public virtual ArchiveFeatures Features
		{
			get {return _features;}
			set 
			{  
				_features = value; 
				RaisePropertyChangedEvent("Features");
			}
		}

        public virtual IArchiveFieldCollection Fields
		{
			get { return _fields; }
			set 
			{ 
				_fields = value; 
				RaisePropertyChangedEvent("Fields");
			}
		}

		public Exception ReadException
		{
			get { return _readException; }
			set 
			{ 
				_readException = value; 
				RaisePropertyChangedEvent("ReadException");
			}
		}

		public virtual ArchiveStatus Status
		{
			get {return _status;}
			set 
			{ 
				_status = value; 
				RaisePropertyChangedEvent("Status");
			}
		}
		#endregion


		#region Notification issue
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Does nothing when no handler is subscribed.
		/// </summary>
		protected void RaisePropertyChangedEvent (string propName)
		{
			if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}
		#endregion
	}
}
