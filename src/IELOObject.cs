/*
 * Declares a document or folder object as it is passed to an ELO store provider. The object
 * carries file names, dates, keywording keys, notes, a mask, ACL, repository structures and
 * full-text data, together with the expression dictionary and parser used for it.
 */
using System;
using CYMEVEL.Migration.Common;
using Belveza.ECM.Migration.Common.Schema;
using Belveza.Parsers.Expressions;

namespace Belveza.ECM.Migration.Common
{
	#region interface declarations

	public interface IELOObject
	{
		#region properties

		string ACL { get; set; }
		string AltFileName { get; set; }
		string FileName { get; set; }
		/// <summary>
		/// IDate is a non-nullable DateTime, and IsIDateSet is exposed as a separate read-only flag
		/// next to it.
		/// </summary>
		DateTime IDate { get; set; }
		/// <summary>
		/// Keys, Notes and Structures have getters only, so callers change the collections in place
		/// and cannot replace them.
		/// </summary>
		ELOObjectKeyCollection Keys { get; }
		IELONoteCollection Notes { get; }
		string Short { get; set; }
		string Memo { get; set; }
		int MaskID { get; set; }
		string MaskName { get; set; }
		MigrationProfile MigrationProfile { get; set; }

		string MD5CheckSum { get; set; }

		int ObjectID { get; set; }
		string ParentID { get; set; }

		RepositoryStructureCollection Structures { get; }
		int UserID { get; set; }
		int Type { get;	set; }
		DateTime XDate { get; set; }
		/// <summary>
		/// Being a nullable bool, FullText can be true, false or unset.
		/// </summary>
		bool? FullText { get; set; }
		DateTime? ExpiryDate { get; set; }
		string FullTextFileName { get; set; }
		string FullTextContent { get; set; }

		bool IsIDateSet { get; }
		ExpressionDictionary ExpressionDictionary { get; set; }
		ExpressionParser2 ExpressionParser { get; set; }
		#endregion
	}
	#endregion
}
