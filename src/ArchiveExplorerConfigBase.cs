/*
 * Base settings for browsing archives: an archive path, name filter and recursion depth per
 * instance, plus a cache path shared by all instances. Subclasses provide the explorer and may
 * load settings from the registry.
 */
using System;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace Belveza.ECM.Migration.Common
{
	public abstract class ArchiveExplorerConfigBase
	{
		#region protected members
		protected string _archivePath = string.Empty;
		protected string _nameFilter = string.Empty;
		protected int _recursiveLevelCount;

		/// <summary>
		/// Static, so setting CachePath through any configuration changes it for every one.
		/// </summary>
		protected static string _cachePath = string.Empty;
		#endregion

		#region public members
        public string ArchivePath
        {
            get { return _archivePath; }
            set { _archivePath = value; }
        }

        public static string CachePath
        {
            get { return _cachePath; }
            set { _cachePath = value; }
        }

		public string NameFilter
		{
			get {return _nameFilter;}
			set {_nameFilter = value;}
		}

		public int RecursiveLevelCount
		{
			get {return _recursiveLevelCount;}
			set {_recursiveLevelCount = value;}
		}
		#endregion

		#region public methods
		public abstract IArchiveExplorer GetArchiveExplorer();

        public virtual void GetConfigFromRegistry()
        {
        }

        /// <summary>
        /// Returns null when no filter is set, so callers need a null check before matching.
        /// </summary>
        public Regex GetNameFilterRegex()
        {
            if (!string.IsNullOrEmpty(this.NameFilter))
                return FindFilesPatternToRegex.Convert(this.NameFilter);
            else
                return null;
        }
        #endregion
    }
}
