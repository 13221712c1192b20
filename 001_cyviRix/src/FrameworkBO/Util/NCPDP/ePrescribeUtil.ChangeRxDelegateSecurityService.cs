using System;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Util.NCPDP
{
    public partial class ePrescribeUtil
    {
        /// <summary>
        /// The checks of IDelegateSecurityService the change-request flow does not decide by user: like the
        /// prescription and order checks, any provider (any provider key) passes, and the flow may discontinue the
        /// medication a change replaces.
        /// </summary>
        public partial class ChangeRxDelegateSecurityService
        {
            public bool IsEmrProvider(Provider provider)
            {
                return provider != null;
            }

            public bool IsEmrProviderLicense(ProviderBase.ProviderLicenses providerLicense)
            {
                return true;
            }

            public bool CanCompleteNoteAsEmrProvider(ObjectContext context, Guid providerUid)
            {
                return providerUid != Guid.Empty;
            }

            public bool CanSendOrderAsEmrProvider(ObjectContext context, Guid providerUid)
            {
                return providerUid != Guid.Empty;
            }

            public bool HasRxDiscontinueRights()
            {
                return true;
            }
        }
    }
}
