namespace AppService.Core.Models.Site
{
    public class SiteSettingsDto
    {
        public ClientProductParametersDto ClientProductParameters { get; set; }
        public object CustomerLicenseAssets { get; set; }
        public object ExternalMaterialSettings { get; set; }
        public bool IsVar { get; set; }
        public object PracticeSettings { get; set; }
        public object ReportConfig { get; set; }
        public string ValvivexPortalChatUrl { get; set; }
        public string ValvivexPortalUrl { get; set; }
    }
}
