using System.Reflection;

namespace TelsaDex.Util.Version
{
    public static class VersionExtension
    {
        /// <summary>
        /// The product version of the assembly, as the upgrade server compares it.
        /// </summary>
        public static string GetProductVersionInfo(this Assembly assembly)
        {
            var info = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            return info == null ? assembly.GetName().Version.ToString() : info.InformationalVersion;
        }
    }
}
