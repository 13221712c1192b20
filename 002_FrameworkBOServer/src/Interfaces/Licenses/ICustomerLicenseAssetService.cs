/*
 * Declares reading customer license assets, one or many at a time, synchronously or
 * asynchronously, each selected by CustomerLicenseAssetOptions. The bulk methods return a
 * dictionary keyed by string. GetAllAssetsAsync takes includeLicenseKey to choose whether license
 * keys are included.
 */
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
using FrameworkBO.Server.License;

namespace FrameworkBO.Server.Interfaces.Licenses
{
    public interface ICustomerLicenseAssetService
    {
        Task<CustomerLicenseAsset> GetAssetAsync(ObjectContext objectContext, CustomerLicenseAssetOptions options);
        Task<IDictionary<string, CustomerLicenseAsset>> GetRequestedAssetsAsync(ObjectContext objectContext, IEnumerable<CustomerLicenseAssetOptions> optionsList);
        Task<IDictionary<string, CustomerLicenseAsset>> GetAllAssetsAsync(ObjectContext objectContext, bool includeLicenseKey);
        CustomerLicenseAsset GetAsset(ObjectContext objectContext, CustomerLicenseAssetOptions options);
    }
}
