/*
 * Builds the recipient (to) side of a direct-address send from a ViewFindDirectAddressTo row.
 * Three factory methods look the row up in DirectAddressToRepository: by the row's own uid, by
 * provider, or by external provider through the medical services provider lookup. Each passes the
 * row to Create, and a null row gives an instance with only the constructor defaults.
 */
namespace cyviRix.FrameworkBO.Services.SendDocuments.Models {
    using System;
    using Neo.Core;
    using Prm.BusinessObject;
    using Prm.BusinessObject.NonEntityObjects.DirectMessage;

    public class DirectAddressToArguments {
        /// <summary>
        /// Defaults keep the uids at Guid.Empty and DirectAddress at an empty string, so callers
        /// testing for an address with string.IsNullOrEmpty see none; FriendlyName and FullName
        /// stay null.
        /// </summary>
        public DirectAddressToArguments() {
            ViewFindDirectAddressToUid = Guid.Empty;
            DirectAddress = string.Empty;
            ProviderUid = Guid.Empty;
            MedicalServicesProviderUid = Guid.Empty;
        }

        public Guid ViewFindDirectAddressToUid { get; set; }
        public bool IsDirectMailUser { get; set; }
        public string DirectAddress { get; set; }
        public bool IsProvider { get; set; }
        public bool IsMedicalServicesProvider { get; set; }
        public Guid ProviderUid { get; set; }
        public Guid MedicalServicesProviderUid { get; set; }
        public bool IsDefault { get; set; }
        public bool IsToAddress { get; set; }
        public string FriendlyName { get; set; }
        public string FullName { get; set; }

        public static DirectAddressToArguments CreateFromDirectAddress(ObjectContext objectContext, Guid viewFindDirectAddressToUid) {
            var vfdat = DirectAddressToRepository.FindViewFindDirectAddressTo(objectContext, viewFindDirectAddressToUid);
            return Create(vfdat);
        }

        public static DirectAddressToArguments CreateForProvider(ObjectContext objectContext, Guid providerUid) {
            var vfdat = DirectAddressToRepository.FindToAddressForProvider(objectContext, providerUid);
            return Create(vfdat);
        }

        public static DirectAddressToArguments CreateForExternalProvider(ObjectContext objectContext, Guid externalProviderUid) {
            var vfdat = DirectAddressToRepository.FindToAddressForMedicalServicesProvider(objectContext, externalProviderUid);
            return Create(vfdat);
        }

        /// <summary>
        /// Provider and medical services provider uids are copied only when the matching flag is
        /// set, so a row with IsProvider false yields ProviderUid Guid.Empty whatever the row
        /// holds. Unlike the sender views, these flags are already booleans.
        /// </summary>
        public static DirectAddressToArguments Create(ViewFindDirectAddressTo vfdat) {
            if (vfdat == null)
                return new DirectAddressToArguments(); // set nothing since it could be cda/direct mail

            var args = new DirectAddressToArguments() {
                ViewFindDirectAddressToUid = vfdat.ViewFindDirectAddressToUid,
                DirectAddress = vfdat.DirectAddress,
                IsDefault = vfdat.IsDefault,
                FullName = vfdat.FullName,
                FriendlyName = vfdat.FriendlyName,
                IsProvider = vfdat.IsProvider,
                IsMedicalServicesProvider = vfdat.IsMedicalServiceProvider,
                ProviderUid = vfdat.IsProvider ? vfdat.ProviderUid : Guid.Empty,
                MedicalServicesProviderUid = vfdat.IsMedicalServiceProvider ? vfdat.MedicalServicesProviderUid : Guid.Empty,
                IsToAddress = vfdat.IsToAddress,
                IsDirectMailUser = vfdat.IsDirectMailUser
            };
            return args;
        }
    }
}
