/*
 * Gathers site settings in one object: product switches, license assets, external material
 * settings, practice settings and report configuration, plus two portal URL strings and an IsVar
 * flag. None of the nested settings objects is created here, so any of them may be null.
 */
using AppService.Core.Models.Configuration;
using AppService.Core.Models.ExternalMaterial;
using AppService.Core.Models.Licenses;
using AppService.Core.Models.Practice;

namespace AppService.Core.Models.Site
{
    public class SiteSettingsDto
    {
        public ClientProductParametersDto ClientProductParameters { get; set; }
        public CustomerLicenseAssetsDto CustomerLicenseAssets { get; set; }
        public ExternalMaterialSettingsDto ExternalMaterialSettings { get; set; }
        public bool IsVar { get; set; }
        public PracticeSettingsDto PracticeSettings { get; set; }
        public ReportServiceConfigurationDto ReportConfig { get; set; }
        public string ValvivexPortalChatUrl { get; set; }
        public string ValvivexPortalUrl { get; set; }
    }
}
