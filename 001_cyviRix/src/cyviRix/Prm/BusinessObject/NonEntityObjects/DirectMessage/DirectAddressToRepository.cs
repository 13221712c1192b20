using System;
using System.Linq;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.DirectMessage
{
    /// <summary>
    /// Finds the Direct "to" addresses recipients can be sent to (ViewFindDirectAddressTo).
    /// </summary>
    public static class DirectAddressToRepository
    {
        public static ViewFindDirectAddressTo FindViewFindDirectAddressTo(ObjectContext objectContext, Guid viewFindDirectAddressToUid)
        {
            return new ObjectFactoryView<ViewFindDirectAddressTo>(objectContext).FindObject(viewFindDirectAddressToUid);
        }

        /// <summary>The provider's to address, its default one first; null when it has none.</summary>
        public static ViewFindDirectAddressTo FindToAddressForProvider(ObjectContext objectContext, Guid providerUid)
        {
            return DefaultFirst(new ObjectFactoryView<ViewFindDirectAddressTo>(objectContext).Find("ProviderUid = {0} and IsProvider = {1} and IsToAddress = {2}", providerUid, true, true));
        }

        /// <summary>The medical services provider's to address, its default one first; null when it has none.</summary>
        public static ViewFindDirectAddressTo FindToAddressForMedicalServicesProvider(ObjectContext objectContext, Guid medicalServicesProviderUid)
        {
            return DefaultFirst(new ObjectFactoryView<ViewFindDirectAddressTo>(objectContext).Find("MedicalServicesProviderUid = {0} and IsMedicalServiceProvider = {1} and IsToAddress = {2}", medicalServicesProviderUid, true, true));
        }

        private static ViewFindDirectAddressTo DefaultFirst(IEntityObjectList<ViewFindDirectAddressTo> addresses)
        {
            return addresses.OrderByDescending(a => a.IsDefault).FirstOrDefault();
        }
    }
}
