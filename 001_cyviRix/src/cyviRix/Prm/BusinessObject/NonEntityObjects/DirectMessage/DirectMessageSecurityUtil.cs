using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.DirectMessage
{
    /// <summary>Who may send Direct messages as which sender address.</summary>
    public static class DirectMessageSecurityUtil
    {
        /// <summary>
        /// The sender addresses (RelSenderDirectAddressUid) the user may send as: the organization addresses and those of
        /// the provider the user is (a user's uid is its person's).
        /// </summary>
        public static IList<Guid> CanSendAs(ObjectContext objectContext, Guid userUid)
        {
            return new ViewSenderDirectAddressFactory(objectContext).FindAllObjects()
                .Where(address => address.IsOrganization == 1 || (userUid != Guid.Empty && address.ProviderUid == userUid))
                .Select(address => address.RelSenderDirectAddressUid)
                .ToList();
        }

        /// <summary>True for a provider licensed for the EMR (EMR or PM and EMR).</summary>
        public static bool IsEmrProvider(ProviderBase.ProviderLicenses providerLicense)
        {
            return (providerLicense & ProviderBase.ProviderLicenses.EMR) == ProviderBase.ProviderLicenses.EMR;
        }
    }
}
