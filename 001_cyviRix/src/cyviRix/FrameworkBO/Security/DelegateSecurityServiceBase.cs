using System;
using AppService.Core.Security;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.DirectMessage;
using Neo.Core;

namespace cyviRix.FrameworkBO.Security
{
    /// <summary>
    /// Delegate rights: a user acts as a provider (writes a prescription or order in his name, completes his note, sends
    /// his order) only when that provider is licensed for the EMR and the user holds the action's permission on his
    /// behalf (the access-control row's parent is the provider's user, whose uid is his person's).
    /// </summary>
    public abstract class DelegateSecurityServiceBase : IDelegateSecurityServiceBase
    {
        public bool IsEmrProvider(Provider provider)
        {
            ProviderBase.ProviderLicenses license;
            return provider != null && Enum.TryParse(provider.ProviderLicense, true, out license) && IsEmrProviderLicense(license);
        }

        public bool IsEmrProviderLicense(ProviderBase.ProviderLicenses providerLicense)
        {
            return DirectMessageSecurityUtil.IsEmrProvider(providerLicense);
        }

        protected bool CanCreatePrescriptionAsEmrProvider(Provider provider, Func<Permission, Guid, bool> isAllowedOnBehalfOf)
        {
            return CanActAs(provider, Permission.DelegatePrescriptionCreate, isAllowedOnBehalfOf);
        }

        protected bool CanCreateOrderAsEmrProvider(Provider provider, Func<Permission, Guid, bool> isAllowedOnBehalfOf)
        {
            return CanActAs(provider, Permission.DelegateOrderCreate, isAllowedOnBehalfOf);
        }

        protected bool CanCompleteNoteAsEmrProvider(ObjectContext context, Guid providerUid, Func<Permission, Guid, bool> isAllowedOnBehalfOf)
        {
            return CanActAs(new ProviderFactory(context).FindObject(providerUid), Permission.DelegateNoteComplete, isAllowedOnBehalfOf);
        }

        protected bool CanSendOrderAsEmrProvider(ObjectContext context, Guid providerUid, Func<Permission, Guid, bool> isAllowedOnBehalfOf)
        {
            return CanActAs(new ProviderFactory(context).FindObject(providerUid), Permission.DelegateOrderSend, isAllowedOnBehalfOf);
        }

        private bool CanActAs(Provider provider, Permission permission, Func<Permission, Guid, bool> isAllowedOnBehalfOf)
        {
            return IsEmrProvider(provider) && isAllowedOnBehalfOf(permission, provider.PersonUid);
        }
    }
}
