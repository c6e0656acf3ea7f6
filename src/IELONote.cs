/*
 * Declares a note with an optional date, a source ID, a user ID and text.
 */
using System;

namespace Belveza.ECM.Migration.Common
{
	public interface IELONote
	{
		#region properties

		DateTime? Date { get; set; }
		string SourceID { get; set; }
		string UserID { get; set; }
		string Text { get; set; }

		#endregion
	}
}
