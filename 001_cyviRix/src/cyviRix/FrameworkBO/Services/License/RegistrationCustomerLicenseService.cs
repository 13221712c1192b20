/*
 * Reads named assets from a customer license and a developer license, each stored as XML in a
 * product parameter, and reports which license key to use. ReadAsset loads the asset from both
 * licenses through ReadAssetFromLicenseRecord, ReadAssetXml and ReadLicenceXml. Any exception
 * along the way leaves that side null instead of failing: a missing parameter, blank or malformed
 * XML, an absent asset or a bad Count. RegistrationCustomerLicenseResponse then exposes a single
 * LicenseKeyAsset that prefers the customer key and flags when the developer key was used.
 */
using System;
using System.Xml;
using ApplicationServer.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.License.Interfaces;

namespace cyviRix.FrameworkBO.Services.License
{
    public class RegistrationCustomerLicenseService : IRegistrationCustomerLicenseService
    {
        private readonly IProductParameterRepository _productParameterRepository;

        public RegistrationCustomerLicenseService(IProductParameterRepository productParameterRepository)
        {
            _productParameterRepository = productParameterRepository;
        }

        public RegistrationCustomerLicenseResponse ReadAsset(string assetName)
        {
            RegistrationCustomerLicenseAsset customerAsset = null;

            RegistrationCustomerLicenseAsset developerAsset = null;
            // Both reads run on every call, so a failure in one never stops the other; callers see
            // a failed read only as a missing key.
            try { customerAsset = ReadAssetFromLicenseRecord(assetName, false); } catch { }
            try { developerAsset = ReadAssetFromLicenseRecord(assetName, true); } catch { }

            return new RegistrationCustomerLicenseResponse(customerAsset, developerAsset);
        }

        private RegistrationCustomerLicenseAsset ReadAssetFromLicenseRecord(string assetName, bool developerLicense)
        {
            XmlNode assetXml = ReadAssetXml(assetName, developerLicense);
            // Name is known to exist here, because ReadAssetXml only returns nodes that have a
            // Name attribute.
            string name = assetXml.Attributes["Name"].Value;

            XmlAttribute countAttribute = assetXml.Attributes["Count"];
            // A missing Count means 0; a non-numeric one makes int.Parse throw FormatException,
            // which ReadAsset turns into a null asset.
            int count = (countAttribute != null) ? int.Parse(countAttribute.Value) : 0;

            XmlAttribute descriptionAttribute = assetXml.Attributes["Description"];
            string description = (descriptionAttribute != null) ? descriptionAttribute.Value : string.Empty;

            XmlAttribute licenseKeyAttribute = assetXml.Attributes["LicenseKey"];
            // An absent description or key becomes an empty string, and LicenseKeyAsset treats an
            // empty key as no key.
            string licenseKey = (licenseKeyAttribute != null) ? licenseKeyAttribute.Value : string.Empty;

            return new RegistrationCustomerLicenseAsset(name, count, description, licenseKey);
        }

        private XmlNode ReadAssetXml(string assetName, bool developerLicense)
        {
            XmlDocument licenseXml = ReadLicenceXml(developerLicense);
            XmlNode assetXml = null;
            // Only Asset elements directly under a License root are searched. The first whose Name
            // matches exactly, case-sensitively, wins, and later duplicates are ignored.
            foreach (XmlNode assetNode in licenseXml.SelectNodes("/License/Asset"))
            {
                XmlAttribute nameAttribute = assetNode.Attributes["Name"];
                if ((nameAttribute != null) && (nameAttribute.Value == assetName))
                {
                    assetXml = assetNode;
                    break;
                }
            }
            if (assetXml == null)
            {
                throw new RegistrationCustomerLicenseServiceException("The Asset (" + assetName + ") is missing from the license");
            }

            return assetXml;
        }

        private XmlDocument ReadLicenceXml(bool developerLicense)
        {
            string licenseName = (!developerLicense) ? "RegistrationCustomerLicense" : "RegistrationDeveloperLicense";

            // Load License XML from the Database
            ProductParameterDto licenseKeyParameterDto = _productParameterRepository.ReadByName(licenseName);
            // A missing row, an empty XmlValue and unparsable XML each raise their own message;
            // the parse failure keeps the original exception as its inner exception.
            if (licenseKeyParameterDto == null)
            {
                throw new RegistrationCustomerLicenseServiceException("The License Key is missing from the database");
            }
            if (string.IsNullOrEmpty(licenseKeyParameterDto.XmlValue))
            {
                throw new RegistrationCustomerLicenseServiceException("The License Key in the database is blank");
            }

            // Directly convert the XML string into an XMLDocument structure
            XmlDocument licenseXml = new XmlDocument();
            try
            {
                licenseXml.LoadXml(licenseKeyParameterDto.XmlValue);
            }
            catch (Exception ex)
            {
                throw new RegistrationCustomerLicenseServiceException("The License Key is not valid", ex);
            }
            return licenseXml;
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

            if (potentialAipKey.Contains("API") || (potentialAipKey.Contains("KEY")))
            {
                return false;
            }

            if (potentialAipKey.Substring(0, 3) != "SG.")
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// The constructors are internal, so only this assembly can raise this exception type, though
    /// code elsewhere can catch it.
    /// </summary>
    public class RegistrationCustomerLicenseServiceException : ApplicationException
    {
        internal RegistrationCustomerLicenseServiceException(string message)
            : base(message)
        {
        }

        internal RegistrationCustomerLicenseServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Holds the raw asset read from each license; either may be null when its read failed.
    /// </summary>
    public class RegistrationCustomerLicenseResponse
    {
        private RegistrationCustomerLicenseAsset _customerAsset;
        private RegistrationCustomerLicenseAsset _developerAsset;

        internal RegistrationCustomerLicenseResponse(RegistrationCustomerLicenseAsset customerAsset, RegistrationCustomerLicenseAsset developerAsset)
        {
            _customerAsset = customerAsset;
            _developerAsset = developerAsset;
        }

        /// <summary>
        /// A new LicenseKeyAsset is built on each get. For example, an empty customer key and a
        /// present developer key give the developer key with IsDeveloperLicense true; no key on
        /// either side gives null.
        /// </summary>
        public LicenseKeyAsset LicenseKeyAsset
        {
            get
            {
                if ((_customerAsset != null) && (!string.IsNullOrEmpty(_customerAsset.LicenseKey)))
                {
                    return new LicenseKeyAsset(_customerAsset.LicenseKey, false);
                }

                if ((_developerAsset != null) && (!string.IsNullOrEmpty(_developerAsset.LicenseKey)))
                {
                    return new LicenseKeyAsset(_developerAsset.LicenseKey, true);
                }

                return null;
            }
        }
    }

    /// <summary>
    /// Immutable values from one Asset element. The class is internal, so callers outside the
    /// assembly only see LicenseKeyAsset.
    /// </summary>
    internal class RegistrationCustomerLicenseAsset
    {
        internal RegistrationCustomerLicenseAsset(string name, int count, string description, string licenseKey)
        {
            Name = name;
            Count = count;
            Description = description;
            LicenseKey = licenseKey;
        }

        public string Name { get; }
        public int Count { get; }
        public string Description { get; }
        public string LicenseKey { get; }
    }

    /// <summary>
    /// IsDeveloperLicense is true only when the key came from the developer license because the
    /// customer license had no key.
    /// </summary>
    public class LicenseKeyAsset
    {
        internal LicenseKeyAsset(string licenseKey, bool isDeveloperLicense)
        {
            LicenseKey = licenseKey;
            IsDeveloperLicense = isDeveloperLicense;
        }

        public string LicenseKey { get; }
        public bool IsDeveloperLicense { get; }
    }
}
