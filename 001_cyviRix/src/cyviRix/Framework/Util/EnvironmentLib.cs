using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// The program's folder and its assemblies' versions.
    /// </summary>
    public static class EnvironmentLib
    {
        /// <summary>The folder the program runs from.</summary>
        public static string GetCurrentDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>The version of the loaded assembly of that name, else the file version of that file in the program's folder.</summary>
        public static string GetAssemblyVersion(string assemblyName)
        {
            string name = Path.GetFileNameWithoutExtension(assemblyName);
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
            if (assembly != null)
            {
                return assembly.GetName().Version.ToString();
            }
            string path = Path.Combine(GetCurrentDirectory(), assemblyName);
            return File.Exists(path) ? FileVersionInfo.GetVersionInfo(path).FileVersion : string.Empty;
        }
    }
}
