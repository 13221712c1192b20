/*
 * Sends each sendable attachment as a direct message through IDirectMessageSender, and calls
 * CreateDisclosureReasonIfRequired for each attachment that succeeds. Perform carries on after a
 * failed attachment and collects one validation message per failure. At the end it saves the
 * object context once, provided at least one attachment went out and the send data asks for a
 * save, and it returns a failure listing every problem whenever any attachment failed. Send
 * resolves the file name, looks up the stored attachment, prepares it through the base class and
 * hands it to the sender, marking the attachment as sent only when the send succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Frameworks.Validation;
using cyviRix.Framework;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.Services.SendDocuments
{
    public class SendDocumentDirectMessageAction : SendDocumentActionBase, ISendDocumentAction
    {
        private readonly ISendDocumentRepository sendDocumentRepository;
        private readonly IDirectMessageSender directMessageSender;

        public SendDocumentDirectMessageAction(IAttachmentOutputMakeReadyService attachmentOutputMakeReadyService,
            ISendDocumentRepository sendDocumentRepository,
            IDirectMessageSender directMessageSender,
            ISendDocumentPatientSummaryService sendDocumentPatientSummaryService,
            ISendDocumentDisclosureAudit sendDocumentDisclosureAudit) :
            base(sendDocumentPatientSummaryService, sendDocumentDisclosureAudit, sendDocumentRepository,
                attachmentOutputMakeReadyService)
        {
            this.sendDocumentRepository = sendDocumentRepository;
            this.directMessageSender = directMessageSender;
        }

        public SendType Type => SendType.DirectCommunicationEmail;

        public CommandResult Perform(ObjectContext objectContext, IList<SendDocumentSendableAttachment> sal,
            SendDocumentSendData sendData, SendDocumentPatientSummaries patientSummaries)
        {
            // Counts the successful sends; the count drives both the save decision and the
            // partial-success message.
            var numberOfSentAttachments = 0;
            var validationResults = new List<ValidationResult>();
            foreach (var sendableAttachment in sal)
            {
                try
                {
                    var recordDisclosureAuditUid = GetRecordDisclosureAuditUid(sendableAttachment.PatientUid, patientSummaries);
                    var commandResult = Send(objectContext, sendableAttachment, sendData, recordDisclosureAuditUid);
                    if (!commandResult.IsSuccess)
                    {
                        validationResults.Add(new ValidationResult(commandResult.GetErrorDescription()));
                        continue;
                    }
                    
                    // This is reached only after a successful send, so a failed attachment never
                    // gets a disclosure call.
                    CreateDisclosureReasonIfRequired(objectContext, sendableAttachment, sendData, patientSummaries);
                    numberOfSentAttachments++;
                }
                catch (Exception e) when (e is ArgumentException || e is DirectMessageException)
                {
                    validationResults.Add(new ValidationResult("Send Failed " + sendableAttachment.FileName + " " + e.Message));
                }
            }

            // The save happens even when some attachments failed, as long as at least one was
            // sent.
            if (numberOfSentAttachments > 0 && sendData.SaveObjectContextOnSuccess)
                objectContext.SaveChanges();
            
            if (validationResults.Any())
            {
                var message = "Direct Message Send Failed";
                // For example, with 3 attachments of which 2 succeed, the message reads "Direct
                // Message Send Failed, 2 of 3 documents queued for sending."; when none were sent,
                // only the first part remains.
                if (numberOfSentAttachments > 0)
                    message += $", {numberOfSentAttachments} of {sal.Count} documents queued for sending.";

                return CommandResult.Failure(new ValidationResults(validationResults), message);
            }

            return CommandResult.Success();
        }

        private CommandResult Send(ObjectContext objectContext,
            SendDocumentSendableAttachment sendableAttachment, SendDocumentSendData sendData, Guid recordDisclosureAuditUid)
        {
            var fileName = GetFileNameWithExtension(sendableAttachment);
            ValidateSendIsOk(sendableAttachment, fileName);

            var attachment = sendDocumentRepository.FindAttachment(objectContext, sendableAttachment.AttachmentUid);
            // The DirectMessageException thrown here is caught in Perform and reported as a
            // failure for this file alone.
            if (attachment == null)
                throw new DirectMessageException("SendDocument Unable to access find attachment.");

            var (readyAttachment, mimeType) = MakeAttachmentReadyToSend(objectContext, sendableAttachment, sendData, attachment, fileName);
            var commandResult = directMessageSender.Send(objectContext, sendData, readyAttachment,
                attachment.RelAttachmentGroup.PersonUid, recordDisclosureAuditUid, IsStructuredDocument(attachment),
                sendableAttachment.AttachmentUid, mimeType);
            
            // WasSent is set only on success and is never cleared here.
            if (commandResult.IsSuccess)
                sendableAttachment.WasSent = true;

            return commandResult;
        }

        private bool IsStructuredDocument(Attachment attachment)
        {
            // An attachment counts as structured when its CDASectionUid is non-empty.
            return attachment.CDASectionUid != Guid.Empty;
        }

        private static string GetFileNameWithExtension(SendDocumentSendableAttachment sendableAttachment)
        {
            // Invalid characters are replaced with '_', and the extension is appended when it is
            // missing. Only when this yields an empty name and an extension exists is a name
            // generated by CreateFileNameWithGuid with the "Attachment_" prefix. With no
            // extension, the possibly empty name is returned as it is.
            var fileNameImpl = FileNameHelper.ReplaceInvalidCharactersInFileName(sendableAttachment.FileName, '_');
            var fileName = FileNameHelper.AppendExtensionIfMissing(fileNameImpl, sendableAttachment.FileExtension);
            if (!string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(sendableAttachment.FileExtension))
                return fileName;

            return FileNameHelper.CreateFileNameWithGuid(sendableAttachment.FileExtension, "Attachment_");
        }
    }
}
