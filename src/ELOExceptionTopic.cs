/*
 * Declares the topics that classify ELO errors, where zero means undefined.
 */
using System.Data.SqlClient;
using CYMEVEL.Migration.Common;

namespace Belveza.ECM.Migration.Common
{
	public enum ELOExceptionTopic
	{
		Undefined = 0,
		Login,
		Retrieval,
		Storage,
		KeywordingForm
	}
}
