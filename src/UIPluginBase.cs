/*
 * Abstract base for UI plugins that exposes a menu-item list and a tab list, both created empty
 * per instance for subclasses to fill.
 */
namespace Belveza.ECM.Migration.Common
{
	public abstract class UIPluginBase
	{
		protected UIMenuItemCollection _menuItems = new UIMenuItemCollection();
		protected UITabCollection _tabs = new UITabCollection();
		protected UIPluginBase()
		{
		}

		public  UIMenuItemCollection MenuItems 
		{
			get 
			{
				return _menuItems;
			}
		}

		public  UITabCollection Tabs 
		{
			get 
			{
				return _tabs;
			}
		}
	}
}
