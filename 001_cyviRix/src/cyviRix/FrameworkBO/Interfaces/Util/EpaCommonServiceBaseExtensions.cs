using System;
using System.Collections.Generic;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Util.Surescripts.Epa;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;

namespace cyviRix.FrameworkBO.Interfaces.Util
{
    /// <summary>
    /// The accelerators' short calls of the ePA service: no service site for the provider's SPI, and a token for
    /// the providers' worklist without patient, subscriber, payer or single provider.
    /// </summary>
    public static class EpaCommonServiceBaseExtensions
    {
        public static string GetSureScriptsProviderID(this IEpaCommonServiceBase service, Provider p)
        {
            return service.GetSureScriptsProviderID(p, null);
        }

        public static EPAAuthTokenMessage GetTokenFromSurescripts(this IEpaCommonServiceBase service, PRMServerContext serverContext, string customerNumber,
            ICurrentUserBase currentUser, AcceleratorTypes acceleratorType, IList<string> providerSPIs)
        {
            return service.GetTokenFromSurescripts(serverContext, customerNumber, currentUser, acceleratorType, providerSPIs, null, null, null, null);
        }
    }
}
