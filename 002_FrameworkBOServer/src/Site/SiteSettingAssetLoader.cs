/*
 * Builds the client's license asset bundle: it passes the fixed ClientAssets.Assets list and the
 * caller's object context to the customer license asset service, then wraps the returned assets in
 * a DTO.
 */
using AppService.Core.Models.Licenses;
using FrameworkBO.Server.Interfaces.Licenses;
using FrameworkBO.Server.Interfaces.Site;
using Neo.Core;
using System.Threading.Tasks;

namespace FrameworkBO.Server.Site
{
    public class SiteSettingAssetLoader : ISiteSettingAssetLoader
    {
        private readonly ICustomerLicenseAssetService _customerLicenseAssetService;

        public SiteSettingAssetLoader(ICustomerLicenseAssetService customerLicenseAssetService)
        {
            _customerLicenseAssetService = customerLicenseAssetService;
        }

        /// <summary>
        /// The context is only passed through; this method neither opens nor disposes it.
        /// </summary>
        public async Task<CustomerLicenseAssetsDto> LoadAssetsForClientAsync(ObjectContext objectContext)
        {
            var customerLicenseAssetsDto = new CustomerLicenseAssetsDto
            {
                Assets = await _customerLicenseAssetService.GetRequestedAssetsAsync(objectContext, ClientAssets.Assets)
            };
            return customerLicenseAssetsDto;
        }
    }
}
