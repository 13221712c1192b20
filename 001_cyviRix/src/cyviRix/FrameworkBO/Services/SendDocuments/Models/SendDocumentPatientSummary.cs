/*
 * Tallies what was sent for one patient: its visits, a document count, and whether a clinical
 * summary or CDA was included.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.SendDocuments.Models
{
    public class SendDocumentPatientSummary
    {
        private Guid recordDisclosureAuditUid;

        public SendDocumentPatientSummary(Guid patientUid)
        {
            this.PatientUid = patientUid;
            this.VisitUids = new List<Guid>();
        }

        public Guid PatientUid { get; set; }

        public bool IsClinicalSummary { get; set; }

        public bool IsCda { get; set; }

        public int DocumentsCount { get; set; }

        public IList<Guid> VisitUids { get; set; }

        public Guid RecordDisclosureAuditUid
        {
            get
            {
                // Creates the audit Guid lazily on first read when none was set, so later reads
                // return that same value. Setting Guid.Empty makes the next read generate a new
                // Guid.
                if (recordDisclosureAuditUid == Guid.Empty) { recordDisclosureAuditUid = Guid.NewGuid(); }
                return recordDisclosureAuditUid;
            }
            set
            {
                recordDisclosureAuditUid = value;
            }
        }
    }
}
