using System.Collections.Generic;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// The notes of an ELO object, counted and enumerated by the store providers.
	/// </summary>
	public interface IELONoteCollection : IList<ELONote>
	{
	}
}
