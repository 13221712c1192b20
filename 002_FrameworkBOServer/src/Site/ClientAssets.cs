/*
 * Fixed list of customer license assets that the site settings request asks for, each one without
 * its license key.
 */
using AppService.Core.Models.Licenses;
using FrameworkBO.Server.Interfaces.Licenses;
using System.Collections.Generic;

namespace FrameworkBO.Server.Site
{
    public class ClientAssets
    {
        /// <summary>
        /// Static and assignable, so replacing it changes what every later asset load requests.
        /// </summary>
        public static IEnumerable<CustomerLicenseAssetOptions> Assets = new List<CustomerLicenseAssetOptions>()
        {
            new CustomerLicenseAssetOptions
            {
                AssetName = RegistrationCustomerLicenseNames.TinyMce,
                IncludeLicenseKey = false
            },
            new CustomerLicenseAssetOptions
            {
                AssetName = RegistrationCustomerLicenseNames.InteliChartPatientPortal,
                IncludeLicenseKey = false
            }
           };
    }
}
