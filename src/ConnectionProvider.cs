/*
 * Declares the two connection providers, numbered from one with no zero value.
 */
namespace Belveza.ECM.Migration.Common
{
	public enum ConnectionProvider
	{
		ELOAutomation = 1,
		IndexServer = 2
	}
}
