/*
 * Builds the sender (from) side of a direct-address send: the address, display name, owning
 * provider or service site uid, transmission configuration and password.
 * CreateFromRelSenderDirectAddress finds a ViewSenderDirectAddress by its uid. CreateForProvider
 * asks ISendDocumentCanSendAs for the current user's from address for a provider. Both pass the
 * view to Create, which maps it field by field, and a second Create overload maps a
 * ViewFindDirectMailAddress the same way. A null view yields an instance holding only the
 * constructor defaults.
 */
namespace cyviRix.FrameworkBO.Services.SendDocuments.Models {
    using System;
    using Neo.Core;
    using Prm.BusinessObject;
    using Prm.BusinessObject.NonEntityObjects;
    using FrameworkBO.Interfaces.SendDocuments;

    public class DirectAddressFromArguments {
        /// <summary>
        /// Starts the Guid fields at Guid.Empty and Password and DirectAddress at empty strings, so
        /// an instance returned for a null view carries no null in those; Name is not set here and
        /// stays null.
        /// </summary>
        public DirectAddressFromArguments() {
            RelSenderDirectAddressUid = Guid.Empty;
            Password = string.Empty;
            DirectAddress = string.Empty;
            IsProvider = false;
            ForeignKeyUid = Guid.Empty;
            TransmissionConfigurationUid = Guid.Empty;
        }

        public Guid RelSenderDirectAddressUid { get; set; }
        public string Password { get; set; }
        public string DirectAddress { get; set; }
        public bool IsProvider { get; set; }
        public bool IsOrganization { get; set; }
        public Guid ForeignKeyUid { get; set; }
        public Guid TransmissionConfigurationUid { get; set; }
        public bool IsDefault { get; set; }
        public string Name { get; set; }

        public static DirectAddressFromArguments CreateFromRelSenderDirectAddress(ObjectContext objectContext, Guid relSenderDirectAddressUid) {
            var vsda = ViewSenderDirectAddress.FindViewSenderDirectAddress(objectContext, relSenderDirectAddressUid);
            return Create(vsda);
        }

        public static DirectAddressFromArguments CreateForProvider(ObjectContext objectContext, ISendDocumentCanSendAs sendDocumentCanSendAs, SendDocumentCanSendAsData sendAsData, Guid providerUid) {
            var vsda = sendDocumentCanSendAs.FromAddressForCurrentUser(objectContext, providerUid, sendAsData);
            return Create(vsda);
        }

        /// <summary>
        /// The view stores IsProvider and IsOrganization as integers, and only 1 counts as true.
        /// ForeignKeyUid follows IsProvider: with IsProvider 1 it is ProviderUid, and with 0 or any
        /// other value it is ServiceSiteUid.
        /// </summary>
        public static DirectAddressFromArguments Create(ViewSenderDirectAddress vsda) {
            if (vsda == null)
                return new DirectAddressFromArguments(); // set nothing since it could be direct mail

            var args = new DirectAddressFromArguments() {
                DirectAddress = vsda.DirectAddress,
                RelSenderDirectAddressUid = vsda.RelSenderDirectAddressUid,
                TransmissionConfigurationUid = vsda.TransmissionConfigurationUid,
                IsDefault = vsda.IsDefault,
                Name = vsda.FriendlyName,
                IsProvider = (vsda.IsProvider == 1),
                IsOrganization = (vsda.IsOrganization == 1),
                ForeignKeyUid = vsda.IsProvider == 1 ? vsda.ProviderUid : vsda.ServiceSiteUid,
                Password = GetPassword(vsda)
            };
            return args;
        }

        /// <summary>
        /// Unlike the sender-view overload, RelSenderDirectAddressUid stays Guid.Empty and the
        /// password comes straight from the view rather than from its additional configuration.
        /// </summary>
        public static DirectAddressFromArguments Create(ViewFindDirectMailAddress vfdma) {
            if (vfdma == null)
                return new DirectAddressFromArguments(); // set nothing since it could be cda

            var args = new DirectAddressFromArguments() {
                DirectAddress = vfdma.DirectMailAddress,
                TransmissionConfigurationUid = vfdma.TransmissionConfigurationUid,
                IsDefault = vfdma.IsDefault,
                IsProvider = vfdma.IsProvider == 1,
                IsOrganization = vfdma.IsOrganization == 1,
                ForeignKeyUid = vfdma.IsProvider == 1 ? vfdma.ProviderUid : vfdma.ServiceSiteUid,
                Password = vfdma.Password
            };
            // Name depends on the type
            if (args.IsOrganization)
                args.Name = vfdma.OrganizationName;
            else
                args.Name = vfdma.FullName;

            return args;
        }

        /// <summary>
        /// Reads the password of the first Nitors entry in the view's additional configuration. A
        /// missing configuration, a null list or an empty list gives an empty string, and any
        /// entries after the first are ignored.
        /// </summary>
        private static string GetPassword(ViewSenderDirectAddress vsda) {
            if (vsda.AdditionalConfigurationXML == null)
                return string.Empty;

            if (vsda.AdditionalConfigurationXML.Nitors == null || vsda.AdditionalConfigurationXML.Nitors.Count == 0)
                return string.Empty;

            return vsda.AdditionalConfigurationXML.Nitors[0].Password;
        }
    }
}
