/*
 * Extends the base asset configuration contract with license checks for one provider and a
 * read-only name for the license asset.
 */
using System;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces.Assets
{
    public interface IAMBIConfigService : IDralanoAssetConfig
    {
        bool IsLicenseAvailable(ObjectContext oc, Guid CurrentProviderUid);
        bool IsProviderLicensed(ObjectContext oc, Guid providerUid);
        string LicenseAssetName { get; }
    }
}
