using System.Collections.Generic;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// a wrapped generic lists class to contain eloNote objects
	/// </summary>
	public class ELONoteCollection : List<ELONote>, IELONoteCollection
	{
	}
}
