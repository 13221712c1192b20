/*
 * Declares telehealth configuration read through an ObjectContext. It covers whether telehealth is
 * licensed, the license count and availability for a provider, a client id and the server URL. It
 * also covers saving and reading the telehealth API key.
 */
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IDralerexTelehealthConfigService
    {
        bool IsTelehealthLicensed(ObjectContext objectContext);
        int GetTelehealthLicenseCount(ObjectContext oc);
        bool IsLicenseAvailable(ObjectContext oc, Guid CurrentProviderUid);
        string GetSalesforceClientId(ObjectContext objectContext);
        string GetTelehealthServerUrl(ObjectContext objectContext);
        void SaveTelehealthApiKey(ObjectContext objectContext, string apiKey);
        string GetTelehealthApiKey(ObjectContext objectContext);
    }
}
