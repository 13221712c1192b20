/*
 * Sends attachments by fax by creating a FaxQueue entry rather than faxing directly. Perform first
 * runs every attachment through OkToFaxAttachment, which throws on a linked or unsupported file,
 * and joins the ids of the accepted ones into the recipient's fax arguments. It then creates the
 * disclosure audit through the inherited CreateDisclosureAudit and builds the queue entry from the
 * send data. Saving and logging happen only when the send data asks for the context to be saved.
 */
using AppService.Frameworks.Validation;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging;
using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.SendDocuments
{
    public class SendDocumentFaxAction : SendDocumentActionBase, ISendDocumentAction
    {
        /// <summary>
        /// Each extension sits between dots with pipes between entries, so a lookup for ".PDF."
        /// matches only a whole extension, and ".IF." never matches inside ".TIF.".
        /// </summary>
        private const string SupportedFileTypes
            = "|.DOC.|.DOT.|.DOCX.|.PDF.|.TIF.|.TIFF.|.TXT.|.XLS.|.XLSX.|.HTM.|.HTML.|.PPT.|.PPTX.|.GIF.|.PNG.|.JPG.|.JPEG.|.RTF.|.BMP.|.PCX.|";

        public SendType Type => SendType.Fax;

        public SendDocumentFaxAction(
            ISendDocumentPatientSummaryService sendDocumentPatientSummaryService,
            ISendDocumentDisclosureAudit sendDocumentDisclosureAudit,
            ISendDocumentRepository sendDocumentRepository,
            IAttachmentOutputMakeReadyService attachmentOutputMakeReadyService)
            : base(
                sendDocumentPatientSummaryService,
                sendDocumentDisclosureAudit,
                sendDocumentRepository,
                attachmentOutputMakeReadyService)
        {
        }

        public CommandResult Perform(
            ObjectContext objectContext,
            IList<SendDocumentSendableAttachment> sal,
            SendDocumentSendData sendData,
            SendDocumentPatientSummaries patientSummaries)
        {
            // Returns failure only when nothing was accepted; an unfaxable file never reaches here
            // but throws SendDocumentOperationAbortedException out of Perform.
            if (!this.BuildListOfAttachmentIdsToFax(sal, sendData.Recipient.Fax))
            {
                return CommandResult.Failure("Send Document Fax not sent, no Attachments to send!", null);
            }

            // The fax must be queued after BuildListOfAttachmentIdsToFax, because that call writes
            // the attachment ids into Fax.Parameters, which the queue entry copies, and after
            // CreateDisclosureAudit, which fills the patient the queue entry copies.
            this.CreateDisclosureAudit(objectContext, sal, sendData, patientSummaries);
            var fq = QueueFaxRequest(objectContext, sendData);

            // When SaveObjectContextOnSuccess is false, the new FaxQueue object is left in
            // objectContext unsaved for the caller, and nothing is logged.
            if (sendData.SaveObjectContextOnSuccess)
            {
                objectContext.SaveChanges();

                var logger = ServerLoggers.SendDocumentsLogger();
                // The IsInfoEnabled check keeps the interpolated message from being built when
                // info logging is off.
                if (logger.IsInfoEnabled)
                {
                    logger.Info($"SendDocument: SendDocumentFaxAction : FaxQueue {fq.FaxQueueUid} Number {fq.FaxNumber} User: {fq.UserUid} Patient {fq.PatientUid}");
                }
            }

            return CommandResult.Success();
        }
        /// <summary>
        /// Marks each accepted attachment WasSent and joins the ids with semicolons: ids A and B
        /// give "A;B;", trimmed to "A;B" before it is stored in Parameters, while Parameters2 is
        /// set to an empty string. Because Where is evaluated lazily, attachments ahead of one that
        /// throws already have WasSent set when the exception leaves. An empty input returns false
        /// and leaves the fax arguments unchanged.
        /// </summary>
        private bool BuildListOfAttachmentIdsToFax(IEnumerable<SendDocumentSendableAttachment> sendableAttachments, FaxArguments faxArguments)
        {
            var attachmentsAttemptedForFax = 0;

            var attachmentIdsSeparatedBySemiColons = string.Empty;
            var otherParameters = string.Empty;

            foreach (var sendableAttachment in sendableAttachments.Where(OkToFaxAttachment))
            {
                sendableAttachment.WasSent = true;
                attachmentsAttemptedForFax++;
                attachmentIdsSeparatedBySemiColons += sendableAttachment.AttachmentUid + ";";
            }

            if (attachmentIdsSeparatedBySemiColons == string.Empty || attachmentsAttemptedForFax == 0)
            {
                return false;
            }

            attachmentIdsSeparatedBySemiColons = attachmentIdsSeparatedBySemiColons.Substring(0, attachmentIdsSeparatedBySemiColons.Length - 1);
            faxArguments.Parameters = attachmentIdsSeparatedBySemiColons;
            faxArguments.Parameters2 = otherParameters;
            return true;
        }

        private FaxQueue QueueFaxRequest(ObjectContext objectContext, SendDocumentSendData sendData)
        {
            // Each queued fax gets a fresh uid, and the object is created in objectContext through
            // FaxQueueFactory.
            var faxQueueUid = Guid.NewGuid();

            var fqFactory = new FaxQueueFactory(objectContext);
            var fq = fqFactory.CreateObject(faxQueueUid);

            // The fax number passes through PhoneNumberUtil.CleanFaxNumber, but the recipient name
            // is copied as given, with apostrophes kept, unlike the audit text.
            fq.FaxNumber = this.BuildFaxNumber(sendData.Recipient.Fax);
            fq.FaxType = "Document";
            fq.FaxReceipientName = sendData.Recipient.RecipientDetails.RecipientName;
            // PatientUid is taken from the audit data, which CreateDisclosureAudit fills before
            // this call runs.
            fq.PatientUid = sendData.AuditCreationData.PatientUid;
            fq.UserUid = sendData.CurrentUser.UserUid;
            fq.Parameters = sendData.Recipient.Fax.Parameters;
            fq.Parameters2 = sendData.Recipient.Fax.Parameters2;
            fq.FaxCoverSheetUid = sendData.Recipient.Fax.CoverSheetUid;
            fq.Subject = sendData.Message.Subject;
            fq.Message = sendData.Message.Message;
            return fq;
        }

        /// <summary>
        /// The extension matches regardless of case and with or without its dot: "pdf", ".pdf" and
        /// "PDF" all become ".PDF.". A null or empty extension is unsupported.
        /// </summary>
        private bool FaxSupported(string fileExtension)
        {
            if (string.IsNullOrEmpty(fileExtension))
            {
                return false;
            }

            return SupportedFileTypes.Contains("." + fileExtension.Replace(".", "").ToUpper() + ".");
        }

        /// <summary>
        /// Never returns false: it returns true or throws, so one linked or unsupported file aborts
        /// the whole fax instead of being left out. The linked check comes first, so a linked file
        /// with an unknown type reports the linked message.
        /// </summary>
        private bool OkToFaxAttachment(SendDocumentSendableAttachment sendableAttachment)
        {
            string fileValidationErrorMessage;

            if (sendableAttachment.IsLinked)
            {
                fileValidationErrorMessage = "The file '" + sendableAttachment.FileName
                                             + "' is linked, you must import the data first before it can be faxed";
                throw new SendDocumentOperationAbortedException(fileValidationErrorMessage);
            }

            if (!this.FaxSupported(sendableAttachment.FileExtension))
            {
                if (string.IsNullOrEmpty(sendableAttachment.FileExtension))
                {
                    fileValidationErrorMessage = "The file '" + sendableAttachment.FileName
                                                 + "' cannot be faxed - unknown file type.";
                }
                else
                {
                    fileValidationErrorMessage = "The file '" + sendableAttachment.FileName
                                                 + "' cannot be faxed - unsupported file type '"
                                                 + sendableAttachment.FileExtension + "'";
                }

                throw new SendDocumentOperationAbortedException(fileValidationErrorMessage);
            }

            return true;
        }

        private string BuildFaxNumber(FaxArguments faxArguments)
        {
            return PhoneNumberUtil.CleanFaxNumber(faxArguments.FaxNumber);
        }
    }
}
