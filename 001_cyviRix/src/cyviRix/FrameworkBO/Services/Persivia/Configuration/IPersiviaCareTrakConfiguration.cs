/*
 * Declares configuration reads for this integration: per-provider licensing, credentials, endpoint
 * settings and an iframe setting, each read through an ObjectContext.
 */
using System;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Persivia.Configuration
{
    public interface IPersiviaCareTrakConfiguration
    {
        bool IsProviderLicensed(ObjectContext objectContext, Guid providerUid);

        string GetCredentials(ObjectContext objectContext);
        CareTrakEndpointConfig CareTrakRequestConfiguration(ObjectContext objectContext);
        string GetIframConfiguation(ObjectContext objectContext);

    }
}
