/*
 * Creates providers for connection profiles and keeps the IndexServer ones in a static table keyed
 * by profile. Repeated requests for the same profile reuse one instance until DisposeInstances
 * disposes the table's providers and forgets them.
 */
using System;
using System.Collections.Generic;
using Belveza.ECM.Migration.Common;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// Summary description for ELOProviderFactory.
	/// </summary>
	public class ELOProviderFactory
	{
        private static Dictionary<ConnectionProfile, IELOProvider> m_providerTable = new Dictionary<ConnectionProfile, IELOProvider>();

		public static IELOProvider GetInstance(ConnectionProfile profile)
		{
			return GetInstance(profile, true);
		}

		/// <summary>
		/// Only IndexServer profiles produce a provider; ELOAutomation throws, and any other
		/// provider value returns null. With useProviderTable false, a fresh ELOIXProvider is built
		/// on each call and is not stored, so DisposeInstances never reaches it.
		/// </summary>
		public static IELOProvider GetInstance(ConnectionProfile profile, bool useProviderTable)
		{
			IELOProvider prov = null;

            if (profile.Provider == ConnectionProvider.ELOAutomation) 
                throw new Exception("ELOAutomationProvider is no longer supported");

			if (profile.Provider == ConnectionProvider.IndexServer)
			{
                if (m_providerTable.ContainsKey(profile) && useProviderTable)
                {
                    prov = m_providerTable[profile];
                }
                else
                {
                    prov = new ELOIXProvider(profile);
                    if (useProviderTable)
                    {
                        m_providerTable.Add(profile, prov);
                    }
                }
			}
			return prov;
		}

        public static void DisposeInstances()
        {
            foreach (IELOProvider prov in m_providerTable.Values)
            {
                if(prov is IDisposable)
                {
                    // A failing Dispose is ignored so that the remaining providers are still
                    // disposed and the table is still cleared.
                    try
                    {
                        ((IDisposable)prov).Dispose();
                    }
                    catch (Exception)
                    { }
                }
            }
            m_providerTable.Clear();
        }
	}
}
