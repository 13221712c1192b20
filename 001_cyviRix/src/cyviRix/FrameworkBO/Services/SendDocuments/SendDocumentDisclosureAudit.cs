/*
 * Records a document send for auditing in two ways: a record disclosure audit tied to the patient,
 * and a general audit trail entry written through the repository. CreateAudits runs the disclosure
 * audit first and the audit trail second, and the audit trail is written even when the disclosure
 * audit is skipped for a missing patient. The disclosure audit fills one
 * RecordDisclosureAuditCreationData, taken from the send data, step by step from the recipient,
 * the send type and an optional patient summary, then hands it to IRecordDisclosureAuditCreator.
 * Document names come from one helper, so both audits name a document the same way.
 */
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;
using cyviRix.FrameworkBO.Util.DisclosureReason;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.SendDocuments
{
    public class SendDocumentDisclosureAudit : ISendDocumentDisclosureAudit
    {
        private readonly IRecordDisclosureAuditCreator recordDisclosureAuditCreator;
        public readonly ISendDocumentRepository sendDocumentRepository;

        public SendDocumentDisclosureAudit(
            IRecordDisclosureAuditCreator recordDisclosureAuditCreator,
            ISendDocumentRepository sendDocumentRepository)
        {
            this.recordDisclosureAuditCreator = recordDisclosureAuditCreator;
            this.sendDocumentRepository = sendDocumentRepository;
        }

        public void CreateAudits(
            ObjectContext objectContext,
            SendDocumentSendableAttachment sendableAttachment,
            SendDocumentSendData sendData,
            SendDocumentPatientSummary summary)
        {
            this.CreateRecordDisclosureAudit(objectContext, sendableAttachment, sendData, summary);

            // The audit trail's type text comes from the send type through AsAuditText, separately
            // from the DisclosureMethods mapping used for the disclosure audit.
            var auditType = sendData.SendType.AsAuditText();
            this.WriteAuditTrail(objectContext, sendableAttachment, sendData.AuditCreationData.DisclosedByUid, auditType);
        }

        /// <summary>
        /// Returns without creating anything when the attachment has no patient uid or no person is
        /// found for it; in both cases CreateAudits still writes the audit trail.
        /// </summary>
        private void CreateRecordDisclosureAudit(
            ObjectContext objectContext,
            SendDocumentSendableAttachment sendableAttachment,
            SendDocumentSendData sendData,
            SendDocumentPatientSummary summary)
        {
            if (sendableAttachment.PatientUid == Guid.Empty)
            {
                return;
            }

            var patient = this.sendDocumentRepository.FindPerson(objectContext, sendableAttachment.PatientUid);
            if (patient == null)
            {
                return;
            }

            var recordDisclosureAuditCreationData = sendData.AuditCreationData;
            recordDisclosureAuditCreationData.PatientUid = patient.PersonUid;

            // An explicit discloser in the send data wins; only an empty uid falls back to the
            // current user.
            if (recordDisclosureAuditCreationData.DisclosedByUid == Guid.Empty)
            {
                recordDisclosureAuditCreationData.DisclosedByUid = sendData.CurrentUser.UserUid;
            }

            // DisclosureMethod must be set here, before GetSendTypeWithDocumentName reads it
            // below.
            recordDisclosureAuditCreationData.DisclosureMethod = this.MapSendType(sendData.SendType);
            recordDisclosureAuditCreationData.RecipientType = sendData.Recipient.RecipientDetails.RecipientType;
            recordDisclosureAuditCreationData.DisclosureRecipientUid = sendData.Recipient.RecipientDetails.RecipientUid;

            // Order matters: FillInParametersFromSummary sets DocumentName, which the description
            // call below reads, so it must run before FillInDisclosureDescription.
            this.FillInParametersFromSummary(sendableAttachment, recordDisclosureAuditCreationData, summary);
            this.FillInDisclosedTo(recordDisclosureAuditCreationData, sendData);
            this.FillInDisclosedToDescription(recordDisclosureAuditCreationData, sendData);
            recordDisclosureAuditCreationData.FillInDisclosureDescription(
                patient,
                this.GetSendTypeWithDocumentName(recordDisclosureAuditCreationData.DocumentName, recordDisclosureAuditCreationData.DisclosureMethod));

            this.recordDisclosureAuditCreator.CreateAudit(objectContext, recordDisclosureAuditCreationData);
        }

        /// <summary>
        /// With no summary, the audit names this single attachment and its group, and
        /// DisclosureType is forced to Undefined. With a summary, DisclosureType is only upgraded
        /// while it is still Undefined, and Cda wins over ClinicalSummary when both flags are set.
        /// </summary>
        private void FillInParametersFromSummary(
            SendDocumentSendableAttachment sendableAttachment,
            RecordDisclosureAuditCreationData rdacd,
            SendDocumentPatientSummary summary)
        {
            if (summary == null)
            {
                rdacd.AttachmentGroupUid = sendableAttachment.AttachmentGroupUid;
                rdacd.DocumentName = this.DocumentName(sendableAttachment);
                rdacd.DisclosureType = RecordDisclosureAudit.DisclosureTypes.Undefined;
                return;
            }

            rdacd.RecordDisclosureAuditUid = summary.RecordDisclosureAuditUid;

            if (rdacd.DisclosureType == RecordDisclosureAudit.DisclosureTypes.Undefined)
            {
                if (summary.IsCda)
                {
                    rdacd.DisclosureType = RecordDisclosureAudit.DisclosureTypes.Cda;
                }
                else if (summary.IsClinicalSummary)
                {
                    rdacd.DisclosureType = RecordDisclosureAudit.DisclosureTypes.ClinicalSummary;
                }
            }

            // Several documents for the patient collapse into one audit: DocumentsCount 3 gives
            // DocumentName "Multiple Documents" and an empty AttachmentGroupUid, while
            // DocumentsCount 1 keeps this attachment's name and group.
            rdacd.DocumentName = summary.DocumentsCount > 1 ? "Multiple Documents" : this.DocumentName(sendableAttachment);
            rdacd.AttachmentGroupUid = summary.DocumentsCount > 1
                                           ? Guid.Empty
                                           : sendableAttachment.AttachmentGroupUid;
            // A visit is recorded only when exactly one visit uid was collected; zero or several
            // give Guid.Empty.
            rdacd.VisitUid = summary.VisitUids.Count == 1 ? summary.VisitUids.First() : Guid.Empty;
        }

        /// <summary>
        /// Public so it can be called on its own; it uses the same document name helper as the
        /// disclosure audit, and the repository takes the patient uid from the attachment even when
        /// it is empty.
        /// </summary>
        public void WriteAuditTrail(
            ObjectContext objectContext,
            SendDocumentSendableAttachment sendableAttachment,
            Guid disclosedByUid,
            string auditType)
        {
            var documentName = this.DocumentName(sendableAttachment);
            this.sendDocumentRepository.WriteAuditTrail(objectContext, sendableAttachment, disclosedByUid, documentName, auditType);
        }

        /// <summary>
        /// Apostrophes are removed from the recipient name, so "St. John's Clinic" becomes "St.
        /// Johns Clinic"; a null or empty name, or one made only of apostrophes, is stored as "Not
        /// Available".
        /// </summary>
        private void FillInDisclosedTo(RecordDisclosureAuditCreationData rdacd, SendDocumentSendData sendData)
        {
            var recipientName = string.Empty;
            if (string.IsNullOrEmpty(sendData.Recipient.RecipientDetails.RecipientName) == false)
            {
                recipientName = sendData.Recipient.RecipientDetails.RecipientName.Replace("'", "");
            }

            rdacd.DisclosedTo = !string.IsNullOrEmpty(recipientName) ? recipientName : "Not Available";
        }

        /// <summary>
        /// Cleans the name as FillInDisclosedTo does, then appends the address used for the send
        /// type: "Main Clinic" faxed to 5551234 becomes "Main Clinic (Fax: 5551234)". Other send
        /// types keep the bare name, and a null recipient or an empty cleaned name gives "Not
        /// Available".
        /// </summary>
        private void FillInDisclosedToDescription(RecordDisclosureAuditCreationData rdacd, SendDocumentSendData sendData)
        {
            var recipientName = string.Empty;
            if (sendData.Recipient != null)
            {
                recipientName = sendData.Recipient.RecipientDetails.RecipientName?.Replace("'", "");
            }

            if (!string.IsNullOrEmpty(recipientName) && sendData.Recipient != null)
            {
                switch (sendData.SendType)
                {
                case SendType.Fax:
                    recipientName = recipientName + " (Fax: " + sendData.Recipient.Fax.FaxNumber + ")";
                    break;
                case SendType.DirectCommunicationEmail:
                    recipientName = recipientName + " (DirectMessage: " + sendData.Recipient.ToAddress.DirectAddress + ")";
                    break;
                case SendType.SecureMail:
                    recipientName = recipientName + " (SecureMail: " + sendData.Recipient.SecureMessage.ToEmailAddress + ")";
                    break;
                }
            }
            else
            {
                recipientName = "Not Available";
            }

            rdacd.DisclosedToDescription = recipientName;
        }

        /// <summary>
        /// The text starts with two spaces and goes into FillInDisclosureDescription along with the
        /// patient; Print with "report.pdf" gives "  Printed report.pdf", and any method other than
        /// the four listed gives an empty string.
        /// </summary>
        private string GetSendTypeWithDocumentName(
            string documentName,
            RecordDisclosureAuditBase.DisclosureMethods disclosureMethod)
        {
            switch (disclosureMethod)
            {
            case RecordDisclosureAuditBase.DisclosureMethods.Fax:
                return "  Faxed " + documentName;
            case RecordDisclosureAuditBase.DisclosureMethods.Print:
                return "  Printed " + documentName;
            case RecordDisclosureAuditBase.DisclosureMethods.Email:
                return "  DirectEmail " + documentName;
            case RecordDisclosureAuditBase.DisclosureMethods.SaveToFile:
                return "  SaveToFile " + documentName;
            default:
                return string.Empty;
            }
        }

        /// <summary>
        /// FileName is preferred whenever it is not null, even if it is empty; otherwise the group
        /// name is used. Both go through Truncate(50), and with neither set the name is an empty
        /// string.
        /// </summary>
        private string DocumentName(SendDocumentSendableAttachment sendableAttachment)
        {
            var documentName = string.Empty;

            if (sendableAttachment.FileName != null)
            {
                documentName = sendableAttachment.FileName.Truncate(50);
            }
            else if (sendableAttachment.AttachmentGroup != null)
            {
                documentName = sendableAttachment.AttachmentGroup.Truncate(50);
            }

            return documentName;
        }

        /// <summary>
        /// The cast relies on SendType and DisclosureMethods sharing numeric values, converting
        /// through short; a SendType with no matching DisclosureMethods member passes through as an
        /// unnamed number.
        /// </summary>
        private RecordDisclosureAuditBase.DisclosureMethods MapSendType(SendType sendType)
        {
            return (RecordDisclosureAuditBase.DisclosureMethods)(short)sendType;
        }
    }
}
