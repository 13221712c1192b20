namespace AppService.Core.Models.Common
{
    public class AssemblyVersionDto
    {
        public int BuildNumber { get; set; }
        public string FullVersion { get; set; }
        public string MajorRelease { get; set; }
        public string MinorRelease { get; set; }
    }
}
