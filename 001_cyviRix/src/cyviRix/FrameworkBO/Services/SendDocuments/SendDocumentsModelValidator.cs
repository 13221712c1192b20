/*
 * Chooses a default send channel and lists the required fields missing from a send request.
 * SetDefaultSendTypeFromDataGiven fills SendType only while it is None, trying direct message
 * before fax and honoring a user preference for fax. RequiredDataMissing runs five independent
 * checks and collects the name of the first missing field from each. SendDocumentService calls the
 * two in that order, with disclosure required.
 */
namespace cyviRix.FrameworkBO.Services.SendDocuments
{
    using System;
    using System.Collections.Generic;
    using cyviRix.FrameworkBO.Interfaces.SendDocuments;
    using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
    using cyviRix.FrameworkBO.Services.SendDocuments.Models;
    using cyviRix.FrameworkBO.ServerLogging;
    using Neo.Core;

    public class SendDocumentsModelValidator : ISendDocumentsModelValidator
    {
        private readonly ISendDocumentAddressValidator sendDocumentAddressValidator;
        private readonly ISendDocumentInterfaceLocator sendDocumentInterfaceLocator;

        public SendDocumentsModelValidator(
            ISendDocumentInterfaceLocator sendDocumentInterfaceLocator,
            ISendDocumentAddressValidator sendDocumentAddressValidator)
        {
            this.sendDocumentInterfaceLocator = sendDocumentInterfaceLocator;
            this.sendDocumentAddressValidator = sendDocumentAddressValidator;
        }

        /// <summary>
        /// Every check runs even after an earlier one fails, but each adds at most one name. The
        /// result has at most five entries, in the order recipient, disclosure, send type, fax,
        /// direct mail. Names come from nameof, which yields only the last identifier, for example
        /// DisclosedByUid or Subject.
        /// </summary>
        public IList<string> RequiredDataMissing(SendDocumentSendData sendData, bool requiresDisclosure)
        {
            var missing = new List<string>();

            var error = ValidateRecipient(sendData);
            if (!string.IsNullOrEmpty(error))
            {
                missing.Add(error);
            }

            error = ValidateDisclosure(sendData, requiresDisclosure);
            if (!string.IsNullOrEmpty(error))
            {
                missing.Add(error);
            }

            error = ValidateSendTypeSelected(sendData);
            if (!string.IsNullOrEmpty(error))
            {
                missing.Add(error);
            }

            error = ValidateFaxParameters(sendData);
            if (!string.IsNullOrEmpty(error))
            {
                missing.Add(error);
            }

            error = ValidateSendDirectMailParameters(sendData);
            if (!string.IsNullOrEmpty(error))
            {
                missing.Add(error);
            }

            return missing;
        }

        /// <summary>
        /// Direct message is tried first. The fax attempt that follows does nothing if direct
        /// already set SendType. Example: direct messaging off but a fax number with fax on gives
        /// Fax; both usable with no fax preference gives DirectCommunicationEmail.
        /// </summary>
        public void SetDefaultSendTypeFromDataGiven(ObjectContext objectContext, SendDocumentSendData sendData)
        {
            if (sendData == null)
            {
                return;
            }

            var logger = ServerLoggers.SendDocumentsLogger();

            CanSendAsDirectMail(sendData, logger);
            CanSendAsFax(sendData, logger);

            logger.Info(string.Format("SendDocument: SetDefaultSendTypeFromDataGiven : set SendType to {0}", sendData.SendType));
        }

        private void CanSendAsDirectMail(SendDocumentSendData sendData, log4net.ILog logger)
        {
            // Determine SendType
            if (sendData.SendType != SendType.None)
            {
                // SendType already set
                return;
            }

            if (!sendData.Recipient.IsDirectMessagingAvailable)
            {
                logger.Warn("SendDocument: CanSendAsDirectMail : Direct Message Available not available");
                return;
            }

            if (string.IsNullOrEmpty(sendData.Recipient.ToAddress.DirectAddress) || !sendDocumentAddressValidator.ValidateDirectMessageAddressSyntax(sendData.Recipient.ToAddress.DirectAddress))
            {
                logger.Warn("SendDocument: CanSendAsDirectMail : Invalid or Missing TO Address [" + sendData.Recipient.ToAddress.DirectAddress + "]");
                return;
            }

            // A bad or missing From address is only logged here and does not stop direct message
            // from being chosen. ValidateSendDirectMailParameters later reports it as FromAddress.
            if (string.IsNullOrEmpty(sendData.FromAddress.DirectAddress) || !sendDocumentAddressValidator.ValidateDirectMessageAddressSyntax(sendData.FromAddress.DirectAddress))
            {
                logger.Warn("SendDocument: CanSendAsDirectMail : Invalid or Missing From Address [" + sendData.FromAddress.DirectAddress + "]");
            }

            // With a fax preference, fax is tried from inside this method. If that works, SendType
            // is Fax and direct is skipped; if not, direct is still chosen.
            if (sendData.SendDocumentSendTypePreferences == AppService.Core.Models.Users.CurrentUser.SendDocumentSentTypePreferences.DefaultToFax)
            {
                CanSendAsFax(sendData, logger);
                if (sendData.SendType == SendType.Fax)
                {
                    logger.Info("SendDocument: CanSendAsDirectMail : Send As Fax configured over Send As Direct Message");
                    return;
                }
            }

            logger.Info("SendDocument: CanSendAsDirectMail : set SendType to Direct Message");
            sendData.SendType = SendType.DirectCommunicationEmail;
        }

        private void CanSendAsFax(SendDocumentSendData sendData, log4net.ILog logger)
        {
            // Determine SendType
            if (sendData.SendType != SendType.None)
            {
                // SendType already set
                return;
            }

            // Fax is chosen only when the fax arguments exist, fax is available and a number is
            // present. Any other case leaves SendType as None.
            if (sendData.Recipient.Fax == null || !sendData.Recipient.IsFaxAvailable)
            {
                logger.Warn("SendDocument: CanSendAsFax : Fax not available");
                return;
            }

            if (string.IsNullOrEmpty(sendData.Recipient.Fax.FaxNumber))
            {
                logger.Warn("SendDocument: CanSendAsFax : No Fax Number");
                return;
            }

            sendData.SendType = SendType.Fax;
            logger.Info("SendDocument: CanSendAsFax : set SendType to Fax");
        }

        private string ValidateDisclosure(SendDocumentSendData sendData, bool requiresDisclosure)
        {
            // Disclosure fields are checked only when requested. The Uid check comes first, so a
            // request missing both fields reports only DisclosedByUid.
            if (!requiresDisclosure)
            {
                return null;
            }

            if (sendData.AuditCreationData.DisclosedByUid == Guid.Empty)
            {
                return nameof(sendData.AuditCreationData.DisclosedByUid);
            }

            if (string.IsNullOrEmpty(sendData.AuditCreationData.DisclosedBy))
            {
                return nameof(sendData.AuditCreationData.DisclosedBy);
            }

            return null;
        }

        /// <summary>
        /// Applies only to fax sends, and reports a missing number as FaxNumber.
        /// </summary>
        private string ValidateFaxParameters(SendDocumentSendData sendData)
        {
            if (sendData.SendType != SendType.Fax)
            {
                return null;
            }

            if (string.IsNullOrEmpty(sendData.Recipient.Fax.FaxNumber))
            {
                return nameof(sendData.Recipient.Fax.FaxNumber);
            }

            return null;
        }

        private string ValidateRecipient(SendDocumentSendData sendData)
        {
            // An empty Uid is reported before the name is looked at, so at most one name comes
            // back.
            if (sendData.Recipient.RecipientDetails.RecipientUid == Guid.Empty)
            {
                return nameof(sendData.Recipient.RecipientDetails.RecipientUid);
            }

            if (string.IsNullOrEmpty(sendData.Recipient.RecipientDetails.RecipientName))
            {
                return nameof(sendData.Recipient.RecipientDetails.RecipientName);
            }

            return null;
        }

        private string ValidateSendDirectMailParameters(SendDocumentSendData sendData)
        {
            // Only direct message sends are checked here, and the first problem is returned. An
            // empty or badly formed To address both give ToAddress, and the same holds for
            // FromAddress. After those, an empty Subject or Message is reported.
            if (sendData.SendType != SendType.DirectCommunicationEmail)
            {
                return null;
            }

            if (string.IsNullOrEmpty(sendData.Recipient.ToAddress.DirectAddress))
            {
                return nameof(sendData.Recipient.ToAddress);
            }

            if (!sendDocumentAddressValidator.ValidateDirectMessageAddressSyntax(sendData.Recipient.ToAddress.DirectAddress))
            {
                return nameof(sendData.Recipient.ToAddress);
            }

            if (string.IsNullOrEmpty(sendData.FromAddress.DirectAddress))
            {
                return nameof(sendData.FromAddress);
            }

            if (!sendDocumentAddressValidator.ValidateDirectMessageAddressSyntax(sendData.FromAddress.DirectAddress))
            {
                return nameof(sendData.FromAddress);
            }

            if (string.IsNullOrEmpty(sendData.Message.Subject))
            {
                return nameof(sendData.Message.Subject);
            }

            if (string.IsNullOrEmpty(sendData.Message.Message))
            {
                return nameof(sendData.Message.Message);
            }

            return null;
        }

        /// <summary>
        /// None at this point means neither an explicit choice nor the default logic found a usable
        /// channel.
        /// </summary>
        private string ValidateSendTypeSelected(SendDocumentSendData sendData)
        {
            if (sendData.SendType == SendType.None)
            {
                return nameof(sendData.SendType);
            }

            return null;
        }
    }
}
