/*
 * Plain data for a menu entry: a caption, the callback stored for it, and a flag marking whether
 * the entry begins a new group.
 */
namespace Belveza.ECM.Migration.Common
{
	public class UIMenuItem
	{
		private bool _beginGroup;
		private string _caption;
		private MenuItemCallback _callback;

		public bool BeginGroup 
		{
			get 
			{
				return _beginGroup;
			}
			set 
			{
				_beginGroup = value;
			}
		}

		public string Caption 
		{
			get 
			{
				return _caption;
			}
			set 
			{
				_caption = value;
			}
		}

		public MenuItemCallback Callback 
		{
			get 
			{
				return _callback;
			}
			set 
			{
				_callback = value;
			}
		}

		public UIMenuItem()
		{
			
		}
	}
}
