/*
 * Entry point for sending documents. Both public methods turn their input into a list of sendable
 * attachments plus patient summaries and pass them to Send. Send lets the validator pick a send
 * type when none is set, rejects the request with a list of missing fields, and then runs the
 * ISendDocumentAction whose Type matches the send type. Expected send errors come back as failed
 * CommandResults instead of exceptions.
 */
namespace cyviRix.FrameworkBO.Services.SendDocuments
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AppService.Frameworks.Validation;
    using Framework.Exceptions;
    using cyviRix.FrameworkBO.Interfaces.SendDocuments;
    using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
    using cyviRix.FrameworkBO.Services.SendDocuments.Models;
    using Neo.Core;

    public class SendDocumentService : ISendDocumentService
    {
        private readonly ISendDocumentPatientSummaryService sendDocumentPatientSummaryService;
        private readonly ISendDocumentRepository sendDocumentRepository;
        private readonly ISendDocumentsModelValidator sendDocumentsModelValidator;
        private readonly IEnumerable<ISendDocumentAction> sendDocumentActions;

        public SendDocumentService(
            ISendDocumentPatientSummaryService sendDocumentPatientSummaryService,
            IEnumerable<ISendDocumentAction> sendDocumentActions,
            ISendDocumentRepository sendDocumentRepository,
            ISendDocumentsModelValidator sendDocumentsModelValidator)
        {
            this.sendDocumentPatientSummaryService = sendDocumentPatientSummaryService;
            this.sendDocumentActions = sendDocumentActions;
            this.sendDocumentRepository = sendDocumentRepository;
            this.sendDocumentsModelValidator = sendDocumentsModelValidator;
        }

        public CommandResult SendAttachment(ObjectContext objectContext, SendDocumentSendableAttachment sendableAttachment, SendDocumentSendData sendData)
        {
            // Checked first because choosing the default send type and validating both read
            // sendData.Recipient without a null check.
            if (sendData.Recipient == null)
            {
                return CommandResult.Failure("SendDocumentService Error: No Recipient");
            }

            var sal = new List<SendDocumentSendableAttachment> { sendableAttachment };
            var patientSummaries = sendDocumentPatientSummaryService.CreateSummaries(objectContext, sal);
            return Send(objectContext, sal, sendData, patientSummaries);
        }

        public CommandResult SendByRelAttachmentGroup(ObjectContext objectContext, IEnumerable<Guid> relAttachmentGroupUids, SendDocumentSendData sendData)
        {
            if (sendData.Recipient == null)
            {
                return CommandResult.Failure("SendDocumentService Error: No Recipient");
            }

            var sal = sendDocumentRepository.CreateSendableAttachmentsFromRelAttachmentGroup(objectContext, relAttachmentGroupUids);
            var patientSummaries = sendDocumentPatientSummaryService.CreateSummaries(objectContext, sal);
            return Send(objectContext, sal, sendData, patientSummaries);
        }

        private CommandResult Send(ObjectContext objectContext, IList<SendDocumentSendableAttachment> sal, SendDocumentSendData sendData, SendDocumentPatientSummaries patientSummaries)
        {
            // The default must be chosen before validation. If no channel fits, SendType stays
            // None and the validator reports SendType as missing.
            sendDocumentsModelValidator.SetDefaultSendTypeFromDataGiven(objectContext, sendData);
            var missing = sendDocumentsModelValidator.RequiredDataMissing(sendData, true);

            if (missing.Any())
            {
                return CommandResult.Failure(buildDataNotPresentText(missing));
            }

            // Cleared before each action runs, so reasons left in a reused sendData are not
            // carried into this send.
            sendData.CreateDisclosureReasonsByPatient.Clear();
            var action = GetInstance(sendData.SendType);
            if (action == null)
            {
                // A send type with no registered action is thrown as an exception, not returned as
                // a failure.
                throw new NotImplementedException(string.Format("Unable to find SendDocumentAction for SendType: {0}", sendData.SendType));
            }

            try
            {
                // Only ArgumentException, SendDocumentOperationAbortedException and
                // DirectMessageException become a failure carrying the exception message. Any
                // other exception propagates to the caller.
                return action.Perform(objectContext, sal, sendData, patientSummaries);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is SendDocumentOperationAbortedException || ex is DirectMessageException)
            {
                return CommandResult.Failure("SendDocumentService Error: " + ex.Message);
            }
        }

        private ISendDocumentAction GetInstance(SendType sendType)
        {
            // If several actions share a Type, the first one in the injected sequence is used.
            return sendDocumentActions.FirstOrDefault(a => a.Type == sendType);
        }

        /// <summary>
        /// Joins the names with ", ". Example: ["RecipientName", "SendType"] gives "SendDocument
        /// Required data missing: RecipientName, SendType". Send calls this only when the list is
        /// non-empty.
        /// </summary>
        private string buildDataNotPresentText(IEnumerable<string> missing)
        {
            string missingText = null;
            foreach (var missingItem in missing)
            {
                if (missingText != null)
                {
                    missingText += ", ";
                }

                missingText += missingItem;
            }

            return string.Format("SendDocument Required data missing: {0}", missingText);
        }
    }
}
