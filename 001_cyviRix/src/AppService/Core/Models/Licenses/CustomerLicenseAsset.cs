/*
 * One licensed asset: name, description, an enabled flag, an integer Count and its LicenseKey
 * string.
 */
namespace AppService.Core.Models.Licenses
{
    public class CustomerLicenseAsset
    {
        public int Count { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; }
        public string LicenseKey { get; set; }
        public string Name { get; set; }
    }
}
