/*
 * Selects an asset by name and says whether its LicenseKey is included.
 */
namespace AppService.Core.Models.Licenses
{
    public class CustomerLicenseAssetOptions
    {
        public string AssetName { get; set; }
        public bool IncludeLicenseKey { get; set; }
    }
}
