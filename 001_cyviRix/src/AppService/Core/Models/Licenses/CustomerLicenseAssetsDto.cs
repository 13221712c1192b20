/*
 * Wraps the asset set in one property typed as object.
 */
namespace AppService.Core.Models.Licenses
{
    public class CustomerLicenseAssetsDto
    {
        public object Assets { get; set; }
    }
}
