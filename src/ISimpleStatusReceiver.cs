/*
 * Declares a receiver that takes plain text status messages, one string per call.
 */
using System.Data.SqlClient;
using System.Windows.Forms;
using Microsoft.SqlServer.Server;
using Belveza.ECM.Migration.Common.Forms;

namespace Belveza.ECM.Migration.Common
{
	public interface ISimpleStatusReceiver
	{
		#region methods

		void Status(string message);

		#endregion
	}
}
