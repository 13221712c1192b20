/*
 * Sends documents for an order action through injected send services, and checks whether a parsed
 * recipient can be reached by Direct message or fax. SendDocument builds setup data from the
 * parameters and asks the configuration service for send data. It then stamps the caller's save
 * flag and type preferences on that data and passes the attachment group Guids to the send
 * service. A failure at either step comes back as a failed CommandResult with its error text
 * logged. VerifyRecipientFaxAndDirectMail parses the XML itself, looks for a Direct address first
 * and checks for a fax number only if none is found.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml;

using static AppService.Core.Models.Users.CurrentUser;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces.SendDocuments;
using cyviRix.FrameworkBO.Interfaces.SendDocuments.DPN;
using cyviRix.FrameworkBO.ServerLogging;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;
using cyviRix.FrameworkBO.Util.DisclosureReason;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.SendDocuments.DPN
{
    using Prm = global::cyviRix.Prm.BusinessObject;

    public class SendDocumentDpnAction : ISendDocumentDpnAction
    {
        private readonly ISendDocumentService sendDocumentService;

        private readonly ISendDocumentConfiguration sendDocumentConfiguration;

        private readonly ISendDocumentCanSendAs sendDocumentCanSendAs;

        public SendDocumentDpnAction(ISendDocumentConfiguration sendDocumentConfiguration, ISendDocumentService sendDocumentService, ISendDocumentCanSendAs sendDocumentCanSendAs)
        {
            this.sendDocumentService = sendDocumentService;
            this.sendDocumentConfiguration = sendDocumentConfiguration;
            this.sendDocumentCanSendAs = sendDocumentCanSendAs;
        }

        public CommandResult SendDocument(ObjectContext objectContext, DpnSendDocumentParameters sendParameters,
            List<Guid> relAttachmentGroupsToSend, CurrentUserDto currentUserDto, SendDocumentSentTypePreferences sendDocumentSendTypePreferences, bool saveObjectContextOnSuccess)
        {
            var log = ServerLoggers.SendDocumentsLogger();
            try
            {
                // The parameters are serialized to JSON only when Info logging is on and they are
                // present, which avoids the serialization cost otherwise.
                if (log.IsInfoEnabled && sendParameters != null)
                {
                    var serializedSendParameters = JsonConvert.SerializeObject(sendParameters);
                    log.Info($"{nameof(SendDocument)}: DPN Action SendParameters: {serializedSendParameters}");
                }

                var setupData = CreateSetupData(sendParameters);
                // The configuration service turns the flat setup data and the current user into
                // the full send data. Its error text becomes this method's failure message.
                CommandResult<SendDocumentSendData> configureSendDataResult = sendDocumentConfiguration.ConfigureDirectSendData(objectContext, setupData, currentUserDto);
                if (!configureSendDataResult.IsSuccess)
                {
                    log.Error($"{nameof(SendDocument)}: DPN Action ConfigureDirectSendData Error: {configureSendDataResult.GetErrorDescription()}");
                    // Returning here means nothing is sent when configuration fails.
                    return CommandResult.Failure(configureSendDataResult.GetErrorDescription());
                }
                var sendData = configureSendDataResult.Result;
                // Replaces the true default from the SendDocumentSendData constructor with the
                // caller's choice, and this must happen before Send uses the data.
                sendData.SaveObjectContextOnSuccess = saveObjectContextOnSuccess;
                sendData.SendDocumentSendTypePreferences = sendDocumentSendTypePreferences;
                var sendResult = Send(objectContext, relAttachmentGroupsToSend, sendData);
                if (!sendResult.IsSuccess)
                {
                    // A send failure is logged but returned unchanged, with its own error
                    // description.
                    log.Error($"{nameof(SendDocument)}: SPN Action Send Error: {sendResult.GetErrorDescription()}");
                }
                return sendResult;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is SendDocumentOperationAbortedException)
            {
                // Only ArgumentException, including its subclasses, and
                // SendDocumentOperationAbortedException become failure results. Any other
                // exception propagates to the caller.
                log.Error($"{nameof(SendDocument)}: DPN Action Send Exception: {ex.Message}");
                return CommandResult.Failure(ex.Message);
            }
        }

        private CommandResult Send(ObjectContext objectContext, IEnumerable<Guid> relAttachmentGroupsToSend, SendDocumentSendData sendData)
        {
            // Delegates the whole send to the send service, which works per attachment group Guid.
            var result = sendDocumentService.SendByRelAttachmentGroup(objectContext, relAttachmentGroupsToSend, sendData);
            return result;
        }

        public bool VerifyRecipientFaxAndDirectMail(ObjectContext objectContext, CurrentUserDto currentUserDto, XmlDocument visitProcedureOrderActionXml)
        {
            // Counts reachable channels, and any value above zero means the recipient can be
            // reached.
            var confirmationCount = 0;
            if (visitProcedureOrderActionXml == null)
            {
                // Missing XML gives false without any lookups.
                return false;
            }

            var sendParameters = new DpnSendDocumentParameters();
            sendParameters.Parse(visitProcedureOrderActionXml);

            // The can-send-as data for the current user decides whether the Direct address lookup
            // is tried at all.
            var sendDocumentCanSendAsData = this.sendDocumentCanSendAs.GetSendDocumentCanSendAsDataInstance(objectContext, currentUserDto);
            if(sendDocumentCanSendAsData.IsDirectMessageSendingAvailable)
            {
                Prm.ViewFindDirectAddressTo foundDirectToAddress = null;
                // Only Provider and MedicalServicesProvider recipients get a Direct lookup.
                // ServiceSite, Patient and None skip straight to the fax check.
                switch (sendParameters.RecipientType)
                {

                    case Prm.RecordDisclosureAuditBase.RecipientTypes.Provider:
                        foundDirectToAddress = Prm.NonEntityObjects.DirectMessage.DirectAddressToRepository.FindToAddressForProvider(objectContext, sendParameters.RecipientUid);
                        break;
                    case Prm.RecordDisclosureAuditBase.RecipientTypes.MedicalServicesProvider:
                        foundDirectToAddress = Prm.NonEntityObjects.DirectMessage.DirectAddressToRepository.FindToAddressForMedicalServicesProvider(objectContext, sendParameters.RecipientUid);
                        break;
                }

                if (foundDirectToAddress != null) { ++confirmationCount; }
            }

            // The fax check runs only when no Direct address was found or Direct sending is
            // unavailable, and it uses RecipientUid, which is Guid.Empty when the type is None.
            if (confirmationCount == 0)
            {
                var recipientLookup = new RecipientInformationLookup();
                var recipientInformation = recipientLookup.ProviderOrMedicalServicesProvider(objectContext, sendParameters.RecipientUid);
                // A null, empty or whitespace-only fax number does not count.
                if (!string.IsNullOrWhiteSpace(recipientInformation.FaxNumber)) { ++confirmationCount; }
            }

            // For example, a provider with a Direct address gives a count of 1 and true without
            // any fax lookup. With no Direct address and a blank fax number the count stays 0 and
            // the result is false.
            return (confirmationCount > 0);
        }

        private SendDocumentSetupData CreateSetupData(DpnSendDocumentParameters sendParameters)
        {
            // Copies the parsed fields one by one. Subject and Message fall back to "Referral"
            // when null or empty, so a missing Subject element yields "Referral". Preferences stay
            // at the constructor's None here because they are set later on the send data.
            SendDocumentSetupData setupData = new SendDocumentSetupData()
            {
                DisclosureReasonUid = sendParameters.DisclosureReasonUid,
                RecipientUid = sendParameters.RecipientUid,
                RecipientType = sendParameters.RecipientType,
                VisitUid = sendParameters.VisitUid,
                SendingProviderUid = sendParameters.SendingProviderUid,
                Subject = !string.IsNullOrEmpty(sendParameters.Subject) ? sendParameters.Subject : "Referral",
                Message = !string.IsNullOrEmpty(sendParameters.Message) ? sendParameters.Message : "Referral",
                PatientReferralUid = sendParameters.PatientReferralUid,
                FaxCoverSheetUid = sendParameters.FaxCoverSheetUid
            };
            return setupData;
        }
    }
}
