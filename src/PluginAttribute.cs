using System;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// An assembly may declare several plugins, one attribute each.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
	public class PluginAttribute: Attribute
	{
		private Type		_configType;
		private string		_name;
		private Guid		_id = Guid.Empty; 

		public PluginAttribute(string name, string id, Type configType)
		{
			// The id must be a valid Guid string; otherwise the constructor throws.
			_id			= new Guid(id);
			_name		= name;
			_configType	= configType;
		}

		public Type ConfigType 
		{
			get 
			{
				return _configType;
			}
		}

		/// <summary>
		/// Returns true, if this plugin has a UI class
		/// </summary>
		/// <returns>True, if plugin is a UIPlugin</returns>
		public bool IsUIPlugin() 
		{
			bool ret = false;
			// Only strict subclasses count; configType equal to UIPluginBase itself returns false.
			// A null configType throws.
			if (this._configType.IsSubclassOf(typeof(UIPluginBase))) 
			{
				ret = true;
			}
			return ret;
		}
		/// <summary>
		/// Returns true, if this plugin is an archive migration plugin
		/// </summary>
		/// <returns>True, if plugin is a migration plugin</returns>
		public bool IsMigrationPlugin() 
		{
			bool ret = false;
			// Same subclass rule as IsUIPlugin, against ArchiveExplorerConfigBase.
			if (this._configType.IsSubclassOf(typeof(ArchiveExplorerConfigBase))) 
			{
				ret = true;
			}
			return ret;
		}
		
		public Guid Id 
		{
			get 
			{
				return _id;
			}
		}

		public string Name 
		{
			get 
			{
				return _name;
			}
		}

		public override string ToString() 
		{
			return Name;
		}
	}
}
