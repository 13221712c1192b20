/*
 * Prepares a service site as the target of a document send, following the same steps as the
 * patient recipient. CreateRecipient records fax availability, looks the site up through
 * RecipientInformationLookup.ServiceSite, and fills the recipient, fax and secure message
 * arguments, setting IsCreated only when the lookup finds a Type. Direct messaging is turned off
 * and ToAddress stays empty, so the send-type methods choose only between fax and secure mail.
 */
namespace cyviRix.FrameworkBO.Services.SendDocuments.Recipients {
    using System.Collections.Generic;
    using Neo.Core;
    using Prm.BusinessObject;
    using Interfaces;
    using FrameworkBO.Interfaces.SendDocuments;
    using Models;

    public class SendDocumentServiceSiteRecipient : ISendDocumentRecipient {
        private readonly ISendDocumentInterfaceLocator sendDocumentInterfaceLocator;
        public bool IsCreated { get; set; }
        public bool IsDirectMessagingAvailable { get; set; }
        public bool IsFaxAvailable { get; set; }
        public RecipientArguments RecipientDetails { get; set; }
        public DirectAddressToArguments ToAddress { get; set; }
        public FaxArguments Fax { get; set; }
        public SecureMessageArguments SecureMessage { get; set; }

        /// <summary>
        /// Empty argument objects let the send-type checks read their fields without null checks,
        /// whether or not creation succeeds.
        /// </summary>
        public SendDocumentServiceSiteRecipient(ISendDocumentInterfaceLocator sendDocumentInterfaceLocator) {
            IsCreated = false;
            this.sendDocumentInterfaceLocator = sendDocumentInterfaceLocator;
            RecipientDetails = new RecipientArguments();
            ToAddress = new DirectAddressToArguments();
            Fax = new FaxArguments();
            SecureMessage = new SecureMessageArguments();
        }

        /// <summary>
        /// A lookup result with no Type ends creation early: IsCreated stays false and the
        /// arguments remain empty, though IsFaxAvailable is already set.
        /// </summary>
        public void CreateRecipient(ObjectContext objectContext, SendDocumentSetupData setupData) {
            IsDirectMessagingAvailable = false;
            IsFaxAvailable = sendDocumentInterfaceLocator.FaxAvailable(objectContext);

            var lookup = new RecipientInformationLookup();
            RecipientInformation recipientInformation = lookup.ServiceSite(objectContext, setupData.RecipientUid);
            if (recipientInformation.Type == null)
                return;

            RecipientDetails = CreateRecipientArguments(recipientInformation, setupData.RecipientType);
            PopulateToAddress();
            Fax = CreateFaxArguments(recipientInformation, setupData);
            SecureMessage = CreateSecureMessageArguments(setupData, recipientInformation);
            IsCreated = true;
        }

        /// <summary>
        /// Example: a site with a fax number and fax available, plus an email, gives Fax then
        /// SecureMail, in that order; without fax availability only SecureMail remains.
        /// </summary>
        public IEnumerable<SendType> SupportedSendTypes() {
            var sendTypes = new List<SendType>();
            if (!string.IsNullOrEmpty(Fax.FaxNumber) && IsFaxAvailable)
                sendTypes.Add(SendType.Fax);
            if (!string.IsNullOrEmpty(SecureMessage.ToEmailAddress))
                sendTypes.Add(SendType.SecureMail);
            return sendTypes;
        }

        /// <summary>
        /// Only a usable fax becomes the default; a site reachable only by secure mail gets
        /// SendType.None.
        /// </summary>
        public SendType DefaultSendType() {
            if (!string.IsNullOrEmpty(Fax.FaxNumber) && IsFaxAvailable)
                return SendType.Fax;
            return SendType.None;
        }

        /// <summary>
        /// Null or empty names become empty strings; others are trimmed.
        /// </summary>
        private RecipientArguments CreateRecipientArguments(RecipientInformation recipientInformation, RecordDisclosureAuditBase.RecipientTypes recipientType) {
            return new RecipientArguments() {
                RecipientUid = recipientInformation.RecipientUid,
                RecipientName = string.IsNullOrEmpty(recipientInformation.Name) ? "" : recipientInformation.Name.Trim(),
                RecipientType = recipientType
            };
        }

        private FaxArguments CreateFaxArguments(RecipientInformation recipientInformation, SendDocumentSetupData setupData) {
            return new FaxArguments() {
                FaxNumber = recipientInformation.FaxNumber,
                CoverSheetUid = setupData.FaxCoverSheetUid
            };
        }

        private SecureMessageArguments CreateSecureMessageArguments(SendDocumentSetupData setupData, RecipientInformation recipientInformation) {
            // A blank or missing sender address is left unset.
            var fromEmailAddress = setupData.SecureMessage?.FromEmailAddress;
            if (string.IsNullOrWhiteSpace(fromEmailAddress))
                fromEmailAddress = null;

            // IsTestActive is true only when the setup data has secure message settings with
            // IsTestActive set.
            return new SecureMessageArguments() {
                ToEmailAddress = recipientInformation.Email,
                FromEmailAddress = fromEmailAddress,
                IsTestActive = setupData.SecureMessage != null && setupData.SecureMessage.IsTestActive
            };
        }

        /// <summary>
        /// No direct-address lookup is made for service sites; ToAddress is replaced with empty
        /// arguments.
        /// </summary>
        private void PopulateToAddress() {
            ToAddress = new DirectAddressToArguments();
        }
    }
}
