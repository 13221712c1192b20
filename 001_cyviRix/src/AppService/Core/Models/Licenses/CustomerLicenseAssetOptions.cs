namespace AppService.Core.Models.Licenses
{
    public class CustomerLicenseAssetOptions
    {
        public RegistrationCustomerLicenseNames AssetName { get; set; }
        public bool IncludeLicenseKey { get; set; }
    }
}
