/*
 * Prepares a provider as the target of a document send; it is the only recipient here that can use
 * direct messaging. CreateRecipient stores the caller's send-type preference and records direct
 * email and fax availability. It then looks the provider up and fills the recipient, direct
 * to-address, fax and secure message arguments before setting IsCreated. The to-address lookup
 * reads RecipientDetails, so it must follow CreateRecipientArguments. DefaultSendType weighs the
 * direct address, fax and the stored preference.
 */
namespace cyviRix.FrameworkBO.Services.SendDocuments.Recipients {
    using System;
    using System.Collections.Generic;
    using Neo.Core;
    using Prm.BusinessObject;
    using Prm.BusinessObject.NonEntityObjects.DirectMessage;
    using Interfaces;
    using FrameworkBO.Interfaces.SendDocuments;
    using Models;
    using Prm.BusinessObject.NonEntityObjects;
    using static AppService.Core.Models.Users.CurrentUser;

    public class SendDocumentProviderRecipient : ISendDocumentRecipient {
        private readonly ISendDocumentInterfaceLocator sendDocumentInterfaceLocator;
        /// <summary>
        /// Set from the setup data in CreateRecipient and read only by DefaultSendType, where
        /// FaxElseDirectMessage lets fax win over an available direct address.
        /// </summary>
        private SendDocumentSentTypePreferences sendDocumentSendTypePreferences { get; set; }
        public bool IsCreated { get; set; }
        public bool IsDirectMessagingAvailable { get; set; }
        public bool IsFaxAvailable { get; set; }
        public RecipientArguments RecipientDetails { get; set; }
        public DirectAddressToArguments ToAddress { get; set; }
        public FaxArguments Fax { get; set; }
        public SecureMessageArguments SecureMessage { get; set; }

        public SendDocumentProviderRecipient(ISendDocumentInterfaceLocator sendDocumentInterfaceLocator) {
            IsCreated = false;
            this.sendDocumentInterfaceLocator = sendDocumentInterfaceLocator;
            RecipientDetails = new RecipientArguments();
            ToAddress = new DirectAddressToArguments();
            Fax = new FaxArguments();
            SecureMessage = new SecureMessageArguments();
        }

        /// <summary>
        /// Preference and availability are recorded before the lookup, so they stay set even when a
        /// lookup with no Type returns early and leaves IsCreated false.
        /// </summary>
        public void CreateRecipient(ObjectContext objectContext, SendDocumentSetupData setupData) {
            sendDocumentSendTypePreferences = setupData.SendDocumentSendTypePreferences;
            IsDirectMessagingAvailable = sendDocumentInterfaceLocator.DirectEmailAvailable(objectContext);
            IsFaxAvailable = sendDocumentInterfaceLocator.FaxAvailable(objectContext);

            var lookup = new RecipientInformationLookup();
            RecipientInformation recipientInformation = lookup.Provider(objectContext, setupData.RecipientUid);
            if (recipientInformation.Type == null)
                return;

            RecipientDetails = CreateRecipientArguments(recipientInformation, setupData.RecipientType);
            PopulateToAddress(objectContext);
            Fax = CreateFaxArguments(recipientInformation, setupData);
            SecureMessage = CreateSecureMessageArguments(setupData, recipientInformation);
            IsCreated = true;
        }

        /// <summary>
        /// Direct email is offered only when a direct address was found and direct email is
        /// available; fax and secure mail follow the same checks as the other recipients.
        /// </summary>
        public IEnumerable<SendType> SupportedSendTypes() {
            var sendTypes = new List<SendType>();
            if (!string.IsNullOrEmpty(ToAddress?.DirectAddress) && IsDirectMessagingAvailable)
                sendTypes.Add(SendType.DirectCommunicationEmail);
            if (!string.IsNullOrEmpty(Fax.FaxNumber) && IsFaxAvailable)
                sendTypes.Add(SendType.Fax);
            if (!string.IsNullOrEmpty(SecureMessage.ToEmailAddress))
                sendTypes.Add(SendType.SecureMail);
            return sendTypes;
        }

        /// <summary>
        /// Trace: with a direct address and direct email available, the default is
        /// DirectCommunicationEmail, unless the preference is FaxElseDirectMessage and a usable fax
        /// exists, which gives Fax. Without a usable direct address, a usable fax gives Fax, else
        /// None. Secure mail is never the default.
        /// </summary>
        public SendType DefaultSendType() {
            if (!string.IsNullOrEmpty(ToAddress?.DirectAddress) && IsDirectMessagingAvailable) {
                if (sendDocumentSendTypePreferences == SendDocumentSentTypePreferences.FaxElseDirectMessage
                    && !string.IsNullOrEmpty(Fax.FaxNumber) && IsFaxAvailable)
                    return SendType.Fax;

                return SendType.DirectCommunicationEmail;
            }

            if (!string.IsNullOrEmpty(Fax.FaxNumber) && IsFaxAvailable)
                return SendType.Fax;

            return SendType.None;
        }

        /// <summary>
        /// As for the other recipients, a null or empty name becomes an empty string; any other
        /// name is trimmed.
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

        /// <summary>
        /// IsTestActive is false whenever the setup data carries no secure message settings.
        /// </summary>
        private SecureMessageArguments CreateSecureMessageArguments(SendDocumentSetupData setupData, RecipientInformation recipientInformation) {
            var fromEmailAddress = setupData.SecureMessage?.FromEmailAddress;
            // The sender's from address is used unless blank; then it is left unset.
            if (string.IsNullOrWhiteSpace(fromEmailAddress))
                fromEmailAddress = null;

            return new SecureMessageArguments() {
                ToEmailAddress = recipientInformation.Email,
                FromEmailAddress = fromEmailAddress,
                IsTestActive = setupData.SecureMessage != null && setupData.SecureMessage.IsTestActive
            };
        }

        /// <summary>
        /// Reads RecipientDetails.RecipientUid, so it relies on CreateRecipientArguments having run
        /// first. When no to-address row exists, ToAddress keeps its constructor default with an
        /// empty DirectAddress, which turns off direct email in both send-type methods.
        /// </summary>
        private void PopulateToAddress(ObjectContext objectContext) {
            ViewFindDirectAddressTo viewFindDirectAddressTo = ToAddressForRecipient(objectContext, RecipientDetails.RecipientUid);
            if (viewFindDirectAddressTo == null)
                return;

            ToAddress = DirectAddressToArguments.Create(viewFindDirectAddressTo);
        }

        private ViewFindDirectAddressTo ToAddressForRecipient(ObjectContext objectContext, Guid recipientUid) {
            var viewFindDirectAddressTo = DirectAddressToRepository.FindToAddressForProvider(objectContext, recipientUid);
            return viewFindDirectAddressTo;
        }
    }
}
