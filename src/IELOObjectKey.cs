/*
 * Declares a single keyword entry with an index, a name, a string value and a mapping flag.
 */
using System;

namespace Belveza.ECM.Migration.Common
{
	#region declarations

	public interface IELOObjectKey
	{
		#region properties

		int Index	{ get; set; }
		string Name	{ get; set; }
		string Value { get; set; }
		bool MapField { get; set; }

		#endregion
	}

	#endregion
}
