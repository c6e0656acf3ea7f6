using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// Finds plugins by loading the DLLs beside the application once, then reading PluginAttribute
	/// from loaded assemblies.
	/// </summary>
	public static class PluginManager
	{
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set after the first scan so later calls skip the directory scan and load only from the
        /// current domain.
        /// </summary>
        static bool m_assembliesLoaded = false;

        /// <summary>
        /// Returns the version of a .NET assembly
        /// </summary>
        /// <param name="path">The path of an assembly</param>
        /// <param name="buffer">A buffer</param>
        /// <param name="buflen">length of the buffer</param>
        /// <param name="written">bytes that are written</param>
        /// <returns>The version of an assembly</returns>
        [DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
        private static extern int GetFileVersion(string path, StringBuilder buffer, int buflen, out int written);

        /// <summary>
        /// Determines whether an assembly is a .NET assembly
        /// </summary>
        /// <param name="path">The path of an assembly</param>
        /// <returns>Indicates whether an assembly is a .NET assembly</returns>
		public static bool IsNetAssembly(string path)
		{
			StringBuilder buff = new StringBuilder(256);
            int ignored;
            // Zero means the runtime could read a CLR version, which is taken as a .NET assembly.
            return GetFileVersion(path, buff, buff.Capacity, out ignored) == 0;
		}

        /// <summary>
        /// Returns an array of found plugins at runtime
        /// </summary>
        /// <param name="uiPlugins">flag for filtering UI plugins</param>
        /// <param name="migrationPlugins">flag for filtering migration plugins</param>
        /// <returns>An array of found plugins at runtime</returns>
		public static PluginAttribute[] EnumPlugins(bool uiPlugins, bool migrationPlugins) 
		{
			List<PluginAttribute> plugins = new List<PluginAttribute>();

            if (!m_assembliesLoaded) 
			{
                List<string> privateBinPaths = new List<string>();

                // Only the private bin path string as a whole is used; without one, the directory
                // of this assembly is scanned.
                if (!string.IsNullOrEmpty(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath))
                    privateBinPaths.Add(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath);
                else
                    privateBinPaths.Add(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));


               

                foreach(string binPath in privateBinPaths) {
                    string path = binPath;
                    if ( !Path.IsPathRooted(binPath) ) {
                        // A relative bin path is resolved against the entry assembly's directory.
                        path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), binPath);
                    }
				
				    foreach (string f in Directory.GetFiles(path, "*.dll")) 
				    {
                        if (IsNetAssembly(f))
                        {
                            bool loadAssembly = true;
                            foreach (Assembly loadedAssembly in System.AppDomain.CurrentDomain.GetAssemblies()) 
                            {
                                // Files already loaded are skipped, compared by path ignoring
                                // case; generated assemblies have no path to compare.
                                if (!loadedAssembly.IsDynamic && String.Compare(loadedAssembly.Location, f, true) == 0) 
                                {
                                    loadAssembly = false;
                                    break;
                                }
                            }

                            if (loadAssembly)
                            {
                                try
                                {
                                    AssemblyName an = AssemblyName.GetAssemblyName(f);
                                    // A load failure is logged and the scan goes on with the next
                                    // file.
                                    AppDomain.CurrentDomain.Load(an);
                                }
                                catch (Exception ex)
                                {
                                    log.Error(string.Format("Error while loading assembly {0}: ", Path.GetFileName(f)), ex);
                                }
                            }
                        }
				    }
                }
				m_assembliesLoaded = true;
			}

            // Only assemblies whose name starts with this prefix are checked for plugin
            // attributes.
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(i => i.GetName().Name.StartsWith("CYMEVEL")).ToList())
			{
				try 
				{
					object[] customAttributes = a.GetCustomAttributes(typeof(PluginAttribute), true);
					if (customAttributes.Length > 0) 
					{
						foreach (object o in customAttributes)
						{
							PluginAttribute plugin = (PluginAttribute)o;
							// A plugin may match both flags but is added once per attribute.
							if ((plugin.IsMigrationPlugin() && migrationPlugins) || (plugin.IsUIPlugin() && uiPlugins)) 
							{
								plugins.Add(plugin);
							}
						}
					}
				}
                catch (Exception ex)
				{
                    log.Error(string.Format("Error while reading the plugins of assembly {0}: ", a.GetName().Name), ex);
				}
			}

			return plugins.ToArray();
		}

        /// <summary>
        /// Returns an array of found UI plugins at runtime
        /// </summary>
        /// <returns>An array of found UI plugins at runtime</returns>
        public static PluginAttribute[] EnumUIPlugins()
        {
            return EnumPlugins(true, false);
        }

        /// <summary>
        /// Returns an array of found migration plugins at runtime
        /// </summary>
        /// <returns>An array of found migration plugins at runtime</returns>
		public static PluginAttribute[] EnumMigrationPlugins() 
		{
			return EnumPlugins(false, true);
		}

        /// <summary>
        /// Finds a plugin at runtime with the given guid
        /// </summary>
        /// <param name="guid">A guid</param>
        /// <returns>A plugin with the given guid</returns>
		public static PluginAttribute FindById(Guid guid)
		{
			// Searches both UI and migration plugins; returns null when no id matches.
			PluginAttribute ret = null;
			foreach (PluginAttribute plugin in EnumPlugins(true, true)) 
			{
				if (plugin.Id.Equals(guid)) 
				{
					ret = plugin;
					break;
				}
			}
			return ret;
		}
	}
}
