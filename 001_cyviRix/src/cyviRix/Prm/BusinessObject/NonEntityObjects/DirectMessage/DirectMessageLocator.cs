using System.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.DirectMessage
{
    /// <summary>Finds whether Direct messaging can be used.</summary>
    public static class DirectMessageLocator
    {
        /// <summary>
        /// True when some sender Direct address sends through a transmission configuration whose partner is active.
        /// </summary>
        public static bool IsDirectMessageAnyPartnerEnabled(ObjectContext objectContext)
        {
            return new ViewSenderDirectAddressFactory(objectContext).FindAllObjects()
                .Select(address => address.TransmissionConfigurationUid)
                .Distinct()
                .Select(uid => DirectMessageIntegrationPartnerRepository.GetDirectMessageIntegrationPartner(objectContext, uid))
                .Any(partner => partner != null && !partner.Inactive);
        }
    }
}
