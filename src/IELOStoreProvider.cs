/*
 * Declares document storage, which returns a string and takes an optional expression dictionary
 * that defaults to null.
 */
using Belveza.Parsers.Expressions;

namespace Belveza.ECM.Migration.Common
{
	public interface IELOStoreProvider
	{
		#region methods

		string StoreDocument(IELOObject eloObject, ExpressionDictionary dic = null);

		#endregion
	}
}
