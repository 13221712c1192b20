using cyviRix.FrameworkBO.Services.License.Models;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.License.Interfaces
{
    /// <summary>
    /// This service wraps the registration dll into a service class that allows you to mock for testing.
    /// </summary>
    public interface IRegistrationCustomerLicenseService
    {
        /// <summary>
        /// Is used to retrieve the Registration version of an asset.
        /// </summary>
        /// <param name="assetName"></param>
        /// <returns></returns>
        RegistrationCustomerLicenseResponse ReadAsset(string assetName);

        /// <summary>
        /// Method that will take an Asset Id - and attempt to read it's response from 
        /// License service.
        /// </summary>
        LicenseQueryResponse ReadLicense(string assetName);

        /// <summary>
        /// Continue straight to Account
        /// </summary>
        /// <returns></returns>
        RegistrationCustomerLicenseAccountResponse ReadAccount();

    }
}
