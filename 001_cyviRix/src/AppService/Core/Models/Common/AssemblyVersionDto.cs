/*
 * Version details for display: full version, major and minor release, build number, and expiration
 * warning data, several fields typed object so any value fits.
 */
namespace AppService.Core.Models.Common
{
    public class AssemblyVersionDto
    {
        public int BuildNumber { get; set; }
        public object Copyright { get; set; }
        public string ExpirationWarning { get; set; }
        public string FullVersion { get; set; }
        public string MajorRelease { get; set; }
        public string MinorRelease { get; set; }
        public object NumberOfDaysExpired { get; set; }
        public object VersionInformation { get; set; }
        public bool WarnWhenExpired { get; set; }
    }
}
