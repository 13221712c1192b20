/*
 * Reads license data from XML stored as product parameters, keeping a customer license and a
 * developer license side by side. The public ReadAsset and ReadAccount methods try both licenses
 * independently and swallow any failure, so a missing or broken license only leaves its half of
 * the response null. Each read goes through ReadLicenceXml, which fetches and parses the stored
 * XML again on every call. It then looks up /License/Asset or /License/Account and maps that
 * element's attributes onto a model. ReadLicense builds on ReadAsset to give a flat answer:
 * whether the asset is licensed, whether it is a developer license, and its key.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.Services.License.Models;
using System;
using System.Xml;
using System.Xml.XPath;

namespace FrameworkBO.Server.License
{
    public class RegistrationCustomerLicenseService : IRegistrationCustomerLicenseService
    {
        /// <summary>
        /// Source of the stored license XML; two parameter names are read from it, one for each
        /// kind of license.
        /// </summary>
        private readonly IProductParameterRepository _productParameterRepository;

        public RegistrationCustomerLicenseService(IProductParameterRepository productParameterRepository)
        {
            _productParameterRepository = productParameterRepository;
        }

        /// <summary>
        /// Read the signed Registration Customer License Xml 
        /// Return License Information for given Product Asset Name
        /// </summary>
        /// <param name="assetName"></param>
        /// <returns></returns>
        public RegistrationCustomerLicenseResponse ReadAsset(string assetName)
        {
            RegistrationCustomerLicenseAsset registrationCustomerLicenseAsset = null;
            RegistrationCustomerLicenseAsset registrationCustomerLicenseDeveloperAsset = null;
            // Any exception leaves the customer asset null instead of failing the call. That
            // covers repository errors, unparsable XML, a missing asset and a non-numeric Count.
            try
            {
                registrationCustomerLicenseAsset = ReadAssetFromLicenseRecord(assetName, false);
            }
            catch
            {
                // Registration Customer License may not be there  
                // This is not an error - May be Developer License
            }

            try
            {
                // Tried whatever the first attempt returned, so both assets can be set at once
                // when both licenses name the asset.
                registrationCustomerLicenseDeveloperAsset = ReadAssetFromLicenseRecord(assetName, true);
            }
            catch
            {
                // May not be a Developer License
            }

            // Either or both arguments may be null here; what that means is left to the response
            // type.
            var response = new RegistrationCustomerLicenseResponse(registrationCustomerLicenseAsset, registrationCustomerLicenseDeveloperAsset);

            return response;
        }

        /// <summary>
        /// Read the signed Registration Customer License Xml 
        /// Return Account Information
        /// </summary>
        /// <returns></returns>
        public RegistrationCustomerLicenseAccountResponse ReadAccount()
        {
            RegistrationCustomerAccount registrationCustomerAccount = null;
            RegistrationCustomerAccount registrationCustomerDeveloperAccount = null;
            // Same pattern as ReadAsset: each license's failure is swallowed and only nulls its
            // own account.
            try
            {
                registrationCustomerAccount = ReadAccountFromLicenseRecord(false);
            }
            catch
            {
                // Registration Customer License may not be there  
                // This is not an error - May be Developer License
            }

            try
            {
                registrationCustomerDeveloperAccount = ReadAccountFromLicenseRecord(true);
            }
            catch
            {
                // May not be a Developer License
            }

            RegistrationCustomerLicenseAccountResponse response = new RegistrationCustomerLicenseAccountResponse(registrationCustomerAccount, registrationCustomerDeveloperAccount);

            return response;
        }

        private RegistrationCustomerLicenseAsset ReadAssetFromLicenseRecord(string assetName, bool developerLicense)
        {
            XmlNode licenseAsset = ReadAssetXml(assetName, developerLicense);

            string productName = licenseAsset.Attributes["Name"].Value;
            var countAttribute = licenseAsset.Attributes["Count"];
            // A missing Count becomes 0. A non-numeric value makes int.Parse throw, which
            // ReadAsset catches, so that license's asset comes back null. For example, Count="5"
            // gives 5, while Count="five" gives no asset at all.
            int count = countAttribute != null ? int.Parse(countAttribute.Value) : 0;

            // Description and LicenseKey default to empty strings rather than null when their
            // attributes are absent.
            string description = licenseAsset.Attributes["Description"] != null ? licenseAsset.Attributes["Description"].Value : string.Empty;

            var licenseKeyAttribute = licenseAsset.Attributes["LicenseKey"];
            string licenseKey = licenseKeyAttribute != null ? licenseKeyAttribute.Value : string.Empty;

            return new RegistrationCustomerLicenseAsset(productName, count, description, licenseKey);
        }

        private RegistrationCustomerAccount ReadAccountFromLicenseRecord(bool developerLicense)
        {
            var accountElement = ReadAccountXml(developerLicense);

            var accountId = accountElement.Attributes["AccountId"];
            var accountName = accountElement.Attributes["Name"];
            var varName = accountElement.Attributes["VAR"];
            var varId = accountElement.Attributes["VAR_Id"];
            // Only a missing AccountId is turned into the service exception; Name, VAR and VAR_Id
            // are read straight from their attributes.
            if (accountId == null)
            {
                throw new RegistrationCustomerLicenseServiceException("The account is missing from the license");
            }

            return new RegistrationCustomerAccount(accountId.Value, accountName.Value, varName.Value, varId.Value);

        }

        private XmlNode ReadAssetXml(string assetName, bool developerLicense)
        {
            var doc = ReadLicenceXml(developerLicense);
            XmlNode licenseAsset = null;
            // Scans every Asset child of the License root and keeps the first whose Name equals
            // the requested name under ordinal, case-sensitive string equality.
            foreach (XmlNode asset in doc.SelectNodes("/License/Asset"))
            {
                // A null assetName is compared as an empty string, so it only matches an Asset
                // with Name="". An Asset without a Name attribute yields null through the ?. chain
                // and never matches.
                if (asset.Attributes?["Name"]?.Value == (assetName ?? string.Empty))
                {
                    licenseAsset = asset;
                    break;
                }
            }
            if (licenseAsset == null)
            {
                throw new RegistrationCustomerLicenseServiceException($"The Asset ({assetName}) is missing from the license");
            }

            return licenseAsset;
        }

        private XmlNode ReadAccountXml(bool developerLicense)
        {
            var doc = ReadLicenceXml(developerLicense);
            // Only the first Account element under the License root is used.
            var licenseAsset = doc.SelectSingleNode("/License/Account");
            if (licenseAsset == null)
            {
                throw new RegistrationCustomerLicenseServiceException("The Account is missing from the license");
            }

            return licenseAsset;
        }
        private XmlDocument ReadLicenceXml(bool developerLicense)
        {
            // Selects which stored parameter holds the XML: false reads
            // RegistrationCustomerLicense and true reads RegistrationDeveloperLicense.
            string licenceKeyName = !developerLicense ? "RegistrationCustomerLicense" : "RegistrationDeveloperLicense";

            // Each call goes to the repository again, so ReadAsset and ReadAccount each issue two
            // reads, one per license.
            var licenceKeyDb = _productParameterRepository.ReadByName(licenceKeyName);

            if (licenceKeyDb == null)
            {
                throw new RegistrationCustomerLicenseServiceException("The License Key is missing from the database");
            }

            if (string.IsNullOrEmpty(licenceKeyDb.XmlValue))
            {
                throw new RegistrationCustomerLicenseServiceException("The License Key in the database is blank");
            }

            // Clearing XmlResolver stops the parser from fetching external resources, such as DTDs
            // or entities, that the stored XML refers to.
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            try
            {
                doc.LoadXml(licenceKeyDb.XmlValue);
            }
            catch (Exception e)
            {
                // Wraps the parse error so callers see one exception type, with the original kept
                // as the inner exception.
                throw new RegistrationCustomerLicenseServiceException("The License Key is not valid", e);
            }

            return doc;
        }

        private bool IsValidApiKey(string potentialAipKey)
        {
            if (string.IsNullOrEmpty(potentialAipKey))
            {
                return false;
            }

            if (potentialAipKey.Length < 40)
            {
                return false;
            }

            if (potentialAipKey.Contains("API") || potentialAipKey.Contains("KEY"))
            {
                return false;
            }

            if (potentialAipKey.Substring(0, 3) != "SG.")
            {
                return false;
            }


            return true;

        }

        /// <summary>
        /// Query License for given Asset
        /// </summary>
        /// <param name="assetName"></param>
        /// <returns></returns>
        public LicenseQueryResponse ReadLicense(string assetName)
        {
            // Builds on ReadAsset, so a missing license yields a response rather than an
            // exception.
            var response = ReadAsset(assetName);
            bool isLicensed = response.IsLicenced;
            bool isDeveloperLicense = response.IsLDeveloperLicence;
            // ApiKey is the LicenseKey of whichever asset the response exposes as LicenseKeyAsset,
            // or an empty string when there is none.
            string apiKey = response.LicenseKeyAsset != null ? response.LicenseKeyAsset.LicenseKey : string.Empty;

            return new LicenseQueryResponse() { IsLicensed = isLicensed, IsDeveloperLicense = isDeveloperLicense, ApiKey = apiKey };
        }
    }

    /// <summary>
    /// Raised by the private readers for every expected license failure. ReadAsset and ReadAccount
    /// catch all exceptions, so it is absorbed there.
    /// </summary>
    public class RegistrationCustomerLicenseServiceException : ApplicationException
    {
        public RegistrationCustomerLicenseServiceException(string message)
            : base(message)
        {

        }
        public RegistrationCustomerLicenseServiceException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
