/*
 * Prepares a patient as the target of a document send. After construction, CreateRecipient must
 * run: it records fax availability, looks the patient up through RecipientInformationLookup, fills
 * the recipient, fax and secure message arguments, then sets IsCreated. SupportedSendTypes and
 * DefaultSendType read those results, so if called before CreateRecipient they see only the empty
 * defaults. Direct messaging is switched off for patients, so neither method offers it.
 */
namespace cyviRix.FrameworkBO.Services.SendDocuments.Recipients {
    using System.Collections.Generic;
    using Neo.Core;
    using Prm.BusinessObject;
    using Interfaces;
    using FrameworkBO.Interfaces.SendDocuments;
    using Models;

    public class SendDocumentPatientRecipient : ISendDocumentRecipient {
        private readonly ISendDocumentInterfaceLocator sendDocumentInterfaceLocator;
        public bool IsCreated { get; set; }
        public bool IsDirectMessagingAvailable { get; set; }
        public bool IsFaxAvailable { get; set; }
        public RecipientArguments RecipientDetails { get; set; }
        public DirectAddressToArguments ToAddress { get; set; }
        public FaxArguments Fax { get; set; }
        public SecureMessageArguments SecureMessage { get; set; }

        /// <summary>
        /// Every argument object starts empty, so the send-type checks can read FaxNumber and
        /// ToEmailAddress without null checks even when creation stops early.
        /// </summary>
        public SendDocumentPatientRecipient(ISendDocumentInterfaceLocator sendDocumentInterfaceLocator) {
            IsCreated = false;
            this.sendDocumentInterfaceLocator = sendDocumentInterfaceLocator;
            RecipientDetails = new RecipientArguments();
            ToAddress = new DirectAddressToArguments();
            Fax = new FaxArguments();
            SecureMessage = new SecureMessageArguments();
        }

        /// <summary>
        /// If the lookup finds no Type, the method returns with IsCreated still false and the
        /// arguments left as constructed. The availability flags, set before the lookup, are kept.
        /// </summary>
        public void CreateRecipient(ObjectContext objectContext, SendDocumentSetupData setupData) {
            IsDirectMessagingAvailable = false;
            IsFaxAvailable = sendDocumentInterfaceLocator.FaxAvailable(objectContext);

            var lookup = new RecipientInformationLookup();
            RecipientInformation recipientInformation = lookup.Patient(objectContext, setupData.RecipientUid);
            if (recipientInformation.Type == null)
                return;

            RecipientDetails = CreateRecipientArguments(recipientInformation, setupData.RecipientType);
            PopulateToAddress();
            Fax = CreateFaxArguments(recipientInformation, setupData);
            SecureMessage = CreateSecureMessageArguments(setupData, recipientInformation);
            IsCreated = true;
        }

        /// <summary>
        /// Fax needs both a number and fax availability; secure mail needs only a recipient email.
        /// For example, a fax number with fax unavailable plus an email on file gives just
        /// SecureMail.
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
        /// Secure mail is never chosen as the default, so a patient with only an email gets
        /// SendType.None here, although SupportedSendTypes lists SecureMail.
        /// </summary>
        public SendType DefaultSendType() {
            if (!string.IsNullOrEmpty(Fax.FaxNumber) && IsFaxAvailable)
                return SendType.Fax;
            return SendType.None;
        }

        /// <summary>
        /// A null or empty name becomes an empty string; any other name is trimmed of surrounding
        /// whitespace.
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
            // The sender's from address is used unless it is null, empty or whitespace; then it
            // is left unset.
            var fromEmailAddress = setupData.SecureMessage?.FromEmailAddress;
            if (string.IsNullOrWhiteSpace(fromEmailAddress))
                fromEmailAddress = null;

            return new SecureMessageArguments() {
                ToEmailAddress = recipientInformation.Email,
                FromEmailAddress = fromEmailAddress,
                IsTestActive = setupData.SecureMessage != null && setupData.SecureMessage.IsTestActive
            };
        }

        /// <summary>
        /// Patients get no direct-address lookup; ToAddress is reset to empty arguments, which
        /// keeps DirectAddress empty.
        /// </summary>
        private void PopulateToAddress() {
            ToAddress = new DirectAddressToArguments();
        }
    }
}
