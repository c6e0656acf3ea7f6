/*
 * Holds a mask field's caption, index and name as plain settable values, with no validation and no
 * change notification.
 */
namespace Belveza.ECM.Migration.Common
{
	public class ELOMaskField
	{
		private string _caption;
		private int _index;
		private string _name;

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
		public int Index
		{
			get
			{
				return _index;
			}
			set
			{
				_index = value;
			}
		}
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}
	}
}
