using System.Xml.Serialization;
using System.ComponentModel;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// a fieldmapping object collection. Extends generic List
	/// </summary>
	[System.SerializableAttribute()]
	public class FieldMappingCollection: BindingList<FieldMapping>
	{
	}
}
