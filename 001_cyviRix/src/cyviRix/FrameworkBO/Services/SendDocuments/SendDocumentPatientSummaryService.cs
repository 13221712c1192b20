/*
 * Groups the attachments being sent by patient and builds one summary per patient, which the
 * disclosure audit uses to name the documents, choose a disclosure type and find a single visit.
 * Summaries live in a dictionary keyed by patient uid; a patient with an empty uid, or with no
 * attachment found in the repository, gets no entry, and GetSummary returns null for it.
 */
using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.SendDocuments
{
    public class SendDocumentPatientSummaryService : ISendDocumentPatientSummaryService
    {
        public readonly ISendDocumentRepository sendDocumentRepository;

        public SendDocumentPatientSummaryService(ISendDocumentRepository sendDocumentRepository)
        {
            this.sendDocumentRepository = sendDocumentRepository;
        }

        public SendDocumentPatientSummaries CreateSummaries(
            Neo.Core.ObjectContext objectContext,
            IList<SendDocumentSendableAttachment> sendableAttachments)
        {
            var summaries = new SendDocumentPatientSummaries();

            var patients = new List<Guid>();
            // The patients list is filled inside the loop and the lazy Where predicate reads it,
            // so each distinct patient uid, Guid.Empty included, is summarised once, at its first
            // attachment.
            foreach (var sendableAttachment in sendableAttachments.Where(
                sendableAttachment => !patients.Contains(sendableAttachment.PatientUid)))
            {
                patients.Add(sendableAttachment.PatientUid);
                var summary = this.CreatePatientSummaries(
                    objectContext,
                    sendableAttachment.PatientUid,
                    sendableAttachments);

                if (summary != null)
                {
                    summaries.Summaries.Add(sendableAttachment.PatientUid, summary);
                }
            }

            return summaries;
        }

        public SendDocumentPatientSummary GetSummary(
            Guid patientUid,
            SendDocumentPatientSummaries patientSummaries)
        {
            // TryGetValue leaves summary null when the patient has no entry, so a missing patient
            // yields null instead of an exception.
            patientSummaries.Summaries.TryGetValue(patientUid, out var summary);
            return summary;
        }

        /// <summary>
        /// Scans the whole list for this patient's attachments, skipping any that FindAttachment
        /// does not return; the summary is created at the first one found, so a patient with none
        /// returns null.
        /// </summary>
        private SendDocumentPatientSummary CreatePatientSummaries(
            Neo.Core.ObjectContext objectContext,
            Guid patientUid,
            IList<SendDocumentSendableAttachment> sendableAttachments)
        {
            if (patientUid == Guid.Empty)
            {
                return null;
            }

            SendDocumentPatientSummary summary = null;

            foreach (var sendableAttachment in sendableAttachments)
            {
                if (sendableAttachment.PatientUid != patientUid)
                {
                    continue;
                }

                var attachment = this.sendDocumentRepository.FindAttachment(
                    objectContext,
                    sendableAttachment.AttachmentUid);
                if (attachment == null)
                {
                    continue;
                }

                if (summary == null)
                {
                    summary = new SendDocumentPatientSummary(patientUid);
                }

                summary.DocumentsCount++;

                // IsCda is overwritten for each found attachment, so the last one decides it;
                // IsClinicalSummary changes only for attachments with a formatting template, so
                // the last such attachment decides it.
                summary.IsCda = attachment.CDASectionUid != Guid.Empty;

                if (attachment.FormattingTemplateUid != Guid.Empty)
                {
                    summary.IsClinicalSummary
                        = attachment.FormattingTemplate.QualifiesAsClinicalSummary;
                }

                // Only non-empty visit uids are collected; FillInParametersFromSummary records a
                // visit only when exactly one is present.
                if (sendableAttachment.VisitUid != Guid.Empty)
                {
                    summary.VisitUids.Add(sendableAttachment.VisitUid);
                }
            }

            return summary;
        }
    }
}
