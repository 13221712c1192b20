/*
 * Reads the version string of the server executable and splits it into full version, build number,
 * major release and minor release.
 */
using AppService.Core.Models.Common;
using Ardalis.GuardClauses;
using FrameworkBO.Server.Interfaces.Util;

namespace FrameworkBO.Server.Util
{
    public class AssemblyVersion : IAssemblyVersion
    {
        public AssemblyVersionDto GetServerVersion()
        {
            return GetAssemblyVersion("PRMAppserver.exe");
        }

        private AssemblyVersionDto GetAssemblyVersion(string assemblyName)
        {
            string assemblyVersion = cyviRix.Framework.Util.EnvironmentLib.GetAssemblyVersion(assemblyName);

            // A missing or blank version is reported as NotFoundException rather than parsed.
            if (string.IsNullOrWhiteSpace(assemblyVersion)) {
                throw new NotFoundException("Version", assemblyName);
            }

            var parsedVersions = assemblyVersion.Split('.');

            var assemblyVersionObj = new AssemblyVersionDto();
            assemblyVersionObj.FullVersion = assemblyVersion;
            assemblyVersionObj.BuildNumber = int.Parse(parsedVersions[3]);
            assemblyVersionObj.MajorRelease = parsedVersions[0] + "." + parsedVersions[1];
            assemblyVersionObj.MinorRelease = parsedVersions[0] + "." + parsedVersions[1] + "." + parsedVersions[2];

            return assemblyVersionObj;
        }
    }
}
