/*
 * Builds the send options for a medical services provider recipient. CreateRecipient looks the
 * provider up by the setup data's recipient Uid, reads whether direct messaging and fax are
 * enabled, and fills the recipient, direct To address, fax and secure message arguments.
 * SupportedSendTypes and DefaultSendType read only that stored state. When the lookup finds
 * nothing, IsCreated stays false and the argument objects keep the empty instances made by the
 * constructor.
 */
namespace cyviRix.FrameworkBO.Services.SendDocuments.Recipients
{
    using System.Collections.Generic;
    using cyviRix.FrameworkBO.Interfaces.SendDocuments;
    using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
    using cyviRix.FrameworkBO.Services.SendDocuments.Models;
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;

    public class SendDocumentMedicalServicesProviderRecipient : ISendDocumentRecipient
    {
        private readonly ISendDocumentInterfaceLocator sendDocumentInterfaceLocator;

        /// <summary>
        /// Starts with empty argument objects. SupportedSendTypes and DefaultSendType read
        /// Fax.FaxNumber and SecureMessage.ToEmailAddress without a null check, so they still work
        /// when CreateRecipient returns early.
        /// </summary>
        public SendDocumentMedicalServicesProviderRecipient(ISendDocumentInterfaceLocator sendDocumentInterfaceLocator)
        {
            IsCreated = false;
            this.sendDocumentInterfaceLocator = sendDocumentInterfaceLocator;

            RecipientDetails = new RecipientArguments();
            ToAddress = new DirectAddressToArguments();
            Fax = new FaxArguments();
            SecureMessage = new SecureMessageArguments();
        }

        /// <summary>
        /// Copied from the setup data in CreateRecipient. DefaultSendType compares it against
        /// DefaultToFax.
        /// </summary>
        private AppService.Core.Models.Users.CurrentUser.SendDocumentSentTypePreferences sendDocumentSendTypePreferences { get; set; }

        #region IsAvailable

        public bool IsCreated { get; set; }

        public bool IsDirectMessagingAvailable { get; set; }

        public bool IsFaxAvailable { get; set; }

        public RecipientArguments RecipientDetails { get; set; }

        public DirectAddressToArguments ToAddress { get; set; }

        public FaxArguments Fax { get; set; }

        public SecureMessageArguments SecureMessage { get; set; }

        #endregion IsAvailable

        public void CreateRecipient(ObjectContext objectContext, SendDocumentSetupData setupData)
        {
            sendDocumentSendTypePreferences = setupData.SendDocumentSendTypePreferences;
            // The availability flags are set before the lookup, so they hold even when the
            // provider is not found and IsCreated stays false.
            IsDirectMessagingAvailable = sendDocumentInterfaceLocator.DirectEmailAvailable(objectContext);
            IsFaxAvailable = sendDocumentInterfaceLocator.FaxAvailable(objectContext);

            var ril = new RecipientInformationLookup();
            var recipientInformation = ril.MedicalServicesProvider(objectContext, setupData.RecipientUid);
            if (recipientInformation.Type == null)
            {
                // Not found, do not attempt to create - not available
                return;
            }

            // RecipientDetails must be assigned before PopulateToAddress, because
            // PopulateToAddress reads RecipientDetails.RecipientUid to build the direct To
            // address.
            RecipientDetails = this.CreateRecipientArguments(recipientInformation, setupData.RecipientType);
            PopulateToAddress(objectContext);
            Fax = this.CreateFaxArguments(recipientInformation, setupData);
            SecureMessage = CreateSecureMessageArguments(setupData, recipientInformation);
            IsCreated = true;
        }

        /// <summary>
        /// Lists each channel this recipient can use, in the order direct message, fax, secure
        /// mail. Direct and fax each need a value and their availability flag; secure mail needs
        /// only a To email address. Example: a direct address with direct messaging off, a fax
        /// number with fax on and no email gives only Fax.
        /// </summary>
        public IEnumerable<SendType> SupportedSendTypes()
        {
            var sendTypes = new List<SendType>();

            // ** always add "Direct To Mail" if there is a To address and it's available as communication type, as per previous operation
            if (!string.IsNullOrEmpty(this.ToAddress?.DirectAddress) && this.IsDirectMessagingAvailable)
            {
                sendTypes.Add(SendType.DirectCommunicationEmail);
            }

            if (!string.IsNullOrEmpty(this.Fax.FaxNumber) && this.IsFaxAvailable)
            {
                sendTypes.Add(SendType.Fax);
            }

            if (!string.IsNullOrEmpty(this.SecureMessage.ToEmailAddress))
            {
                sendTypes.Add(SendType.SecureMail);
            }

            return sendTypes;
        }

        /// <summary>
        /// Direct message wins when usable, unless the preference is DefaultToFax and fax is also
        /// usable. Otherwise fax is chosen when usable, and None when neither is. Secure mail is
        /// never returned here. Example: direct and fax both usable with DefaultToFax gives Fax;
        /// with any other preference it gives DirectCommunicationEmail.
        /// </summary>
        public SendType DefaultSendType()
        {
            if (!string.IsNullOrEmpty(this.ToAddress?.DirectAddress) && this.IsDirectMessagingAvailable)
            {
                if ((this.sendDocumentSendTypePreferences == AppService.Core.Models.Users.CurrentUser.SendDocumentSentTypePreferences.DefaultToFax) && (!string.IsNullOrEmpty(this.Fax.FaxNumber) && this.IsFaxAvailable))
                {
                    return SendType.Fax;
                }

                return SendType.DirectCommunicationEmail;
            }

            if (!string.IsNullOrEmpty(this.Fax.FaxNumber) && this.IsFaxAvailable)
            {
                return SendType.Fax;
            }

            return SendType.None;
        }

        /// <summary>
        /// A null or empty name becomes "" and any other name is trimmed. A name of only spaces
        /// therefore ends up empty, and SendDocumentsModelValidator then reports it as
        /// RecipientName.
        /// </summary>
        private RecipientArguments CreateRecipientArguments(RecipientInformation recipientInformation, RecordDisclosureAuditBase.RecipientTypes recipientType)
        {
            return new RecipientArguments
            {
                RecipientUid = recipientInformation.RecipientUid,
                RecipientName = !string.IsNullOrEmpty(recipientInformation.Name) ? recipientInformation.Name.Trim() : "",
                RecipientType = recipientType,
            };
        }

        /// <summary>
        /// The fax number comes from the provider lookup, while the cover sheet comes from the
        /// setup data.
        /// </summary>
        private FaxArguments CreateFaxArguments(RecipientInformation recipientInformation, SendDocumentSetupData setupData)
        {
            return new FaxArguments
            {
                FaxNumber = recipientInformation.FaxNumber,
                CoverSheetUid = setupData.FaxCoverSheetUid,
            };
        }

        private SecureMessageArguments CreateSecureMessageArguments(SendDocumentSetupData setupData, RecipientInformation recipientInformation)
        {
            // When no sender address is given, or it is whitespace only, the From address is
            // left unset.
            var fromEmail = setupData.SecureMessage?.FromEmailAddress;
            if (string.IsNullOrWhiteSpace(fromEmail))
            {
                fromEmail = null;
            }

            // IsTestActive is false whenever the setup data carries no secure message settings.
            return new SecureMessageArguments
            {
                ToEmailAddress = recipientInformation.Email,
                FromEmailAddress = fromEmail,
                IsTestActive = (setupData.SecureMessage != null) && setupData.SecureMessage.IsTestActive,
            };
        }

        private void PopulateToAddress(ObjectContext objectContext)
        {
            ToAddress = DirectAddressToArguments.CreateForExternalProvider(objectContext, this.RecipientDetails.RecipientUid);
        }
    }
}
