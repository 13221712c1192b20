using System;

namespace cyviRix.Framework.Configuration
{
    /// <summary>Compares the assembly versions of two ends that must run the same build (server and cache client).</summary>
    public static class VersionCheck
    {
        /// <summary>
        /// Whether the versions match: major and minor always, the build and the revision when asked to. Texts
        /// that aren't versions must be equal.
        /// </summary>
        public static bool CompareVersions(string version1, string version2, bool compareRevision, bool compareBuild)
        {
            Version v1, v2;
            if (!Version.TryParse(version1, out v1) || !Version.TryParse(version2, out v2))
            {
                return string.Equals(version1, version2, StringComparison.OrdinalIgnoreCase);
            }
            return v1.Major == v2.Major && v1.Minor == v2.Minor
                && (!compareBuild || v1.Build == v2.Build)
                && (!compareRevision || v1.Revision == v2.Revision);
        }
    }
}
