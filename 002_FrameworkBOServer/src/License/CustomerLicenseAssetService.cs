/*
 * Reads the customer license XML stored in the product parameter named by CustomerLicenses and
 * turns its Asset elements into CustomerLicenseAsset objects. Each public method fetches that XML
 * through the repository, either sync or async, and builds every result through
 * CreateCustomerLicenseAsset. That method fills in the description, the count, an optional license
 * key and an enabled flag. An asset is enabled when its Count is above zero and, for the names in
 * AssetsRequiringAdditionalLicenseChecks, its UsageEndDate is not in the past. In the lookups by
 * name, blank XML, a blank name or an unmatched name yields an asset holding only its name.
 */
using FrameworkBO.Server.Interfaces.Licenses;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppService.Core.Models.Licenses;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using Neo.Core;
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace FrameworkBO.Server.License
{
    public class CustomerLicenseAssetService : ICustomerLicenseAssetService
    {
        private const string CustomerLicenses = "RegistrationCustomerLicense";

        private readonly IProductParameterRepository _productParameterRepository;
        
        /// <summary>
        /// Asset names whose IsEnabled also depends on an unexpired UsageEndDate; any other asset
        /// needs only a positive Count.
        /// </summary>
        private static List<string> AssetsRequiringAdditionalLicenseChecks = new List<string>
        {
            RegistrationCustomerLicenseNames.InteliChartPatientPortal
        };

        public CustomerLicenseAssetService(IProductParameterRepository productParameterRepository)
        {
            _productParameterRepository = productParameterRepository;
        }

        public async Task<CustomerLicenseAsset> GetAssetAsync(ObjectContext objectContext, CustomerLicenseAssetOptions options)
        {
            var regCustLicensesDto =
                await _productParameterRepository.ReadByNameAsync(objectContext, CustomerLicenses);

            return GetRequestedAssetFromAssets(regCustLicensesDto.XmlValue, options);
        }

        public async Task<IDictionary<string, CustomerLicenseAsset>> GetRequestedAssetsAsync(ObjectContext objectContext,
            IEnumerable<CustomerLicenseAssetOptions> optionsList)
        {
            var regCustLicensesDto =
                await _productParameterRepository.ReadByNameAsync(objectContext, CustomerLicenses);

            var assetCollection = new Dictionary<string, CustomerLicenseAsset>();

            foreach (var options in optionsList)
            {
                if (!string.IsNullOrWhiteSpace(options.AssetName))
                {
                    // Each non-blank AssetName becomes a key, and Dictionary.Add throws
                    // ArgumentException if two options share a name; every option parses the XML
                    // again in GetAssetFromXml.
                    assetCollection.Add(options.AssetName,
                        GetRequestedAssetFromAssets(regCustLicensesDto.XmlValue, options));
                }
            }
            return assetCollection;
        }

        public async Task<IDictionary<string, CustomerLicenseAsset>> GetAllAssetsAsync(ObjectContext objectContext, bool includeLicenseKey)
        {
            var regCustLicensesDto =
                await _productParameterRepository.ReadByNameAsync(objectContext, CustomerLicenses);

            var assetCollection = new Dictionary<string, CustomerLicenseAsset>();
            // Descendants matches Asset elements at any depth, unlike GetAssetFromXml, which looks
            // only at Asset children of a root License element; a repeated Name makes Add throw.
            var allAssetsInXml = XDocument.Parse(regCustLicensesDto.XmlValue).Descendants("Asset");

            foreach (var assetInXml in allAssetsInXml)
            {
                var assetName = assetInXml.GetAttributeValue("Name", (string)null);
                if (!string.IsNullOrWhiteSpace(assetName))
                {
                    // Every asset gets the same license-key choice, taken from includeLicenseKey.
                    var options = new CustomerLicenseAssetOptions(){AssetName = assetName, IncludeLicenseKey = includeLicenseKey};
                    assetCollection.Add(assetName,
                        CreateCustomerLicenseAsset(options, assetInXml));
                }
            }

            return assetCollection;
        }

        public CustomerLicenseAsset GetAsset(ObjectContext objectContext, CustomerLicenseAssetOptions options)
        {
            var regCustLicensesDto =
                _productParameterRepository.ReadByName(objectContext, CustomerLicenses);

            return GetRequestedAssetFromAssets(regCustLicensesDto.XmlValue, options);
        }

        private CustomerLicenseAsset GetRequestedAssetFromAssets(string assets, CustomerLicenseAssetOptions options)
        {
            // Blank XML or a blank name skips parsing, so the result has only Name set: Count
            // stays 0 and IsEnabled keeps its default.
            if (string.IsNullOrWhiteSpace(assets) || string.IsNullOrWhiteSpace(options.AssetName))
            {
                return new CustomerLicenseAsset {Name = options.AssetName};
            }

            return GetAssetFromXml(assets, options);
        }

        private CustomerLicenseAsset GetAssetFromXml(string assets, CustomerLicenseAssetOptions options)
        {
            // The first Asset with a matching Name wins; no match gives null, which
            // CreateCustomerLicenseAsset turns into a name-only asset.
            var assetXml = XDocument.Parse(assets)
                .Elements("License")
                .Elements("Asset")
                .FirstOrDefault(asset => (string)asset.Attribute("Name") == options.AssetName);

            return CreateCustomerLicenseAsset(options, assetXml);
        }

        private static CustomerLicenseAsset CreateCustomerLicenseAsset(CustomerLicenseAssetOptions options, XElement xElement)
        {
            var customerLicenseAsset = new CustomerLicenseAsset
            {
                Name = options.AssetName
            };

            if (xElement == null)
                return customerLicenseAsset;

            customerLicenseAsset.Description = xElement.GetAttributeValue("Desc", (string)null);
            // A missing Count reads as 0, which makes HasValidLicense return false.
            customerLicenseAsset.Count = xElement.GetAttributeValue("Count", 0);
            // The key is copied only when the caller asked for it through IncludeLicenseKey.
            customerLicenseAsset.LicenseKey = (options.IncludeLicenseKey)
                ? xElement.GetAttributeValue("LicenseKey", (string)null)
                : null;
            customerLicenseAsset.IsEnabled = HasValidLicense(customerLicenseAsset.Name, customerLicenseAsset.Count, xElement);
            return customerLicenseAsset;
        }

        private static bool HasValidLicense(string assetName, int licenseCount, XElement xElement)
        {
            // A count of zero or less disables the asset without looking at any date.
            return licenseCount > 0 && MeetsAdditionalLicenseRequirements(assetName, xElement);
        }

        private static bool MeetsAdditionalLicenseRequirements(string assetName, XElement xElement)
        {
            if (AssetsRequiringAdditionalLicenseChecks?.Contains(assetName) ?? false)
            {
                // DateTime.MinValue, the default passed here, stands for an absent UsageEndDate
                // and leaves the asset enabled.
                var endDateText = xElement.ToXmlElement().GetAttributeValue("UsageEndDate", DateTime.MinValue);

                if (endDateText > DateTime.MinValue)
                {
                    // TimeSpan.Days truncates toward zero. An end date of today gives 0 and stays
                    // enabled, and yesterday gives -1 and disables the asset. Today at 10:00 is 10
                    // hours ahead, so Days is still 0.
                    var difference = (endDateText - DateTime.Today).Days;

                    return difference >= 0;
                }
            }

            return true;
        }
    }
}
