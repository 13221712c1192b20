/*
 * Shared base for document-send actions. Derived classes call these helpers to check that an
 * attachment can go out, to load and prepare its bytes, and to record disclosure audits after
 * sending. Patient summaries come through the summary service. The send data's
 * CreateDisclosureReasonsByPatient dictionary is shared state that limits auditing to once per
 * patient across all attachments of a send. Unsent attachments are skipped, so audits only cover
 * attachments already marked WasSent when CreateDisclosureAudit runs.
 */
using System;
using System.Collections.Generic;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.DirectMessage;
using Neo.Core;
using cyviRix.Framework.Exceptions;

namespace cyviRix.FrameworkBO.Services.SendDocuments
{
    public abstract class SendDocumentActionBase
    {
        private readonly ISendDocumentDisclosureAudit sendDocumentDisclosureAudit;
        private readonly ISendDocumentPatientSummaryService sendDocumentPatientSummaryService;
        private readonly IAttachmentOutputMakeReadyService attachmentOutputMakeReadyService;
        private readonly ISendDocumentRepository sendDocumentRepository;

        protected SendDocumentActionBase(
            ISendDocumentPatientSummaryService sendDocumentPatientSummaryService,
            ISendDocumentDisclosureAudit sendDocumentDisclosureAudit,
            ISendDocumentRepository sendDocumentRepository,
            IAttachmentOutputMakeReadyService attachmentOutputMakeReadyService)
        {
            this.sendDocumentPatientSummaryService = sendDocumentPatientSummaryService;
            this.sendDocumentDisclosureAudit = sendDocumentDisclosureAudit;
            this.attachmentOutputMakeReadyService = attachmentOutputMakeReadyService;
            this.sendDocumentRepository = sendDocumentRepository;
        }

        /// <summary>
        /// Returns Guid.Empty when the summary service finds no summary for the patient, so callers
        /// must treat an empty Guid as meaning no audit record.
        /// </summary>
        protected Guid GetRecordDisclosureAuditUid(Guid patientUid, SendDocumentPatientSummaries patientSummaries)
        {
            var patientSummary = sendDocumentPatientSummaryService.GetSummary(patientUid, patientSummaries);
            var disclosureAuditUid = (patientSummary != null) ? patientSummary.RecordDisclosureAuditUid : Guid.Empty;
            return disclosureAuditUid;
        }

        /// <summary>
        /// Hands each attachment to CreateDisclosureReasonIfRequired. With two sent attachments for
        /// the same patient, only the first one produces audits, because the patient is recorded in
        /// the shared dictionary after its audit.
        /// </summary>
        protected void CreateDisclosureAudit(ObjectContext context, IEnumerable<SendDocumentSendableAttachment> sendableAttachments, SendDocumentSendData sendData, SendDocumentPatientSummaries patientSummaries)
        {
            foreach (var sendableAttachment in sendableAttachments)
            {
                CreateDisclosureReasonIfRequired(context, sendableAttachment, sendData, patientSummaries);
            }
        }

        protected void CreateDisclosureReasonIfRequired(ObjectContext context, SendDocumentSendableAttachment sendableAttachment, SendDocumentSendData sendData, SendDocumentPatientSummaries patientSummaries)
        {
            Guid patientUid = sendableAttachment.PatientUid;
            // Skips attachments with no patient (Guid.Empty), patients already audited in this
            // send, and attachments that were not sent.
            if (!OkToCreateDisclosureReason(patientUid, sendData.CreateDisclosureReasonsByPatient) || !sendableAttachment.WasSent)
            {
                return;
            }
            var patientSummary = sendDocumentPatientSummaryService.GetSummary(sendableAttachment.PatientUid, patientSummaries);

            // Audits are created before the patient is recorded, so if CreateAudits throws, the
            // patient stays unrecorded. The ContainsKey check above keeps the Add below from
            // throwing on a duplicate key.
            sendDocumentDisclosureAudit.CreateAudits(context, sendableAttachment, sendData, patientSummary);
            sendData.CreateDisclosureReasonsByPatient.Add(patientUid, sendData.SendType);
        }

        protected (byte[] attachmentBytes, string fileNameWithExtension) MakeAttachmentReadyToSend(ObjectContext objectContext, SendDocumentSendableAttachment sendableAttachment, SendDocumentSendData sendData, Attachment attachment, string fileNameWithExtension)
        {
            var bytes = sendDocumentRepository.GetAttachmentContents(attachment);
            // Missing or zero-length content aborts the whole send operation rather than sending
            // an empty file.
            if (bytes == null || bytes.Length == 0)
            {
                throw new SendDocumentOperationAbortedException("No attachment found.");
            }
            var attachmentOutput = attachmentOutputMakeReadyService.MakeReady(objectContext, sendableAttachment.PatientUid, fileNameWithExtension, bytes, sendData.AuditCreationData.DisclosedBy, attachment);
            // Callers get the file name from the make-ready output, which is not necessarily the
            // name passed in.
            return (attachmentOutput.AttachmentBytes, attachmentOutput.FileNameWithExtension);
        }

        /// <summary>
        /// Virtual so derived actions can add checks. A linked attachment is rejected before the
        /// missing file type is checked, and each failure throws a DirectMessageException.
        /// </summary>
        protected virtual void ValidateSendIsOk(SendDocumentSendableAttachment sendableAttachment, string fileNameWithExtension)
        {
            if (sendableAttachment.IsLinked)
            {
                string message = "The file '" + sendableAttachment.FileName + "' is linked, you must import the data first before it be sent.";
                throw new DirectMessageException(message);
            }
            if (String.IsNullOrEmpty(fileNameWithExtension))
            {
                throw new DirectMessageException("Attachment cannot be Sent, no file type associated with the attachment.");
            }
        }

        private bool OkToCreateDisclosureReason(Guid patientUid, Dictionary<Guid, SendType> createDisclosureReasonsByPatient)
        {
            if (patientUid == Guid.Empty)
            {
                return false;
            }
            return !createDisclosureReasonsByPatient.ContainsKey(patientUid);
        }
    }
}
