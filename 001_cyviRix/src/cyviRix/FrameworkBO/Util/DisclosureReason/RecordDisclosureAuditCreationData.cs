/*
 * Carries the values for one disclosure audit row: who disclosed, to whom and why, which patient,
 * visit or attachment group was involved, and how and when the disclosure happened. The
 * constructors set the discloser and, optionally, the reason and recipient, either copied from a
 * DisclosureReasonData or given as bare uids. SetDisclosureReason and FillInDisclosureDescription
 * complete the remaining text before the creator copies every property onto the new row.
 */
using System;
using System.Text;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util.DisclosureReason
{
    /// <summary>
    /// What one record disclosure audit row records; RecordDisclosureAuditCreator writes it and fills in
    /// RecordDisclosureAuditUid.
    /// </summary>
    public class RecordDisclosureAuditCreationData
    {
        public RecordDisclosureAuditCreationData() { }

        public RecordDisclosureAuditCreationData(Guid disclosedByUid, string disclosedBy)
        {
            DisclosedByUid = disclosedByUid;
            DisclosedBy = disclosedBy;
        }

        /// <summary>
        /// The chained constructor sets the discloser first; the reason then fills in the reason
        /// and recipient fields.
        /// </summary>
        public RecordDisclosureAuditCreationData(DisclosureReasonData reason, Guid disclosedByUid, string disclosedBy) : this(disclosedByUid, disclosedBy)
        {
            SetDisclosureReason(reason);
        }

        /// <summary>
        /// Only the two uids are set here; the reason text and the recipient name and description
        /// stay null unless they are set later.
        /// </summary>
        public RecordDisclosureAuditCreationData(Guid disclosureReasonUid, Guid disclosureRecipientUid, Guid disclosedByUid, string disclosedBy) : this(disclosedByUid, disclosedBy)
        {
            DisclosureReasonUid = disclosureReasonUid;
            DisclosureRecipientUid = disclosureRecipientUid;
        }

        /// <summary>
        /// Stays Guid.Empty until the creator has made the row, then holds the new row's uid.
        /// </summary>
        public Guid RecordDisclosureAuditUid { get; set; }
        public Guid PatientUid { get; set; }
        public Guid VisitUid { get; set; }
        public Guid AttachmentGroupUid { get; set; }
        public Guid DisclosedByUid { get; set; }
        public string DisclosedBy { get; set; }
        public string DisclosedTo { get; set; }
        public string DisclosedToDescription { get; set; }
        public string DisclosureDescription { get; set; }
        public string DisclosureReason { get; set; }
        public Guid DisclosureReasonUid { get; set; }
        public Guid DisclosureRecipientUid { get; set; }
        public DateTime DisclosureDate { get; set; }
        public DateTime RequestedDate { get; set; }
        public RecordDisclosureAuditBase.IsPortals IsPortal { get; set; }
        public RecordDisclosureAuditBase.DisclosureMethods DisclosureMethod { get; set; }
        public RecordDisclosureAuditBase.DisclosureTypes DisclosureType { get; set; }
        public RecordDisclosureAuditBase.RecipientTypes RecipientType { get; set; }
        public RecordDisclosureAuditBase.Statuss Status { get; set; }
        public string DocumentName { get; set; }

        /// <summary>Takes the reason and the recipient (name, description, uid) from the reason data.</summary>
        public void SetDisclosureReason(DisclosureReasonData reason)
        {
            // All five reason and recipient fields are overwritten, nulls from the reason
            // included; a null reason throws at the first read.
            DisclosureReason = reason.Reason;
            DisclosureReasonUid = reason.ReasonUid;
            DisclosedTo = reason.RecipientName;
            DisclosedToDescription = reason.RecipientDescription;
            DisclosureRecipientUid = reason.RecipientUid;
        }

        /// <summary>
        /// Describes the disclosed patient: "Patient:  name Address: ... DOB: ... MRN: ..." and the suffix; no person
        /// leaves the description empty.
        /// </summary>
        public void FillInDisclosureDescription(Person person, string suffix)
        {
            // When there is no person, the description is set to empty, and the suffix is dropped
            // as well.
            if (person == null)
            {
                DisclosureDescription = string.Empty;
                return;
            }
            // The label is followed by two spaces, and each later part starts with a single space
            // and is left out when its source is null; a person with no address gives "Patient:
            // name DOB: date MRN: number" followed by the suffix.
            var sb = new StringBuilder("Patient:  " + person.FullName);
            if (person.Address1 != null)
            {
                sb.Append(" Address: " + person.Address1.FullAddress);
            }
            if ((DateTime?)person.Birthdate != null)
            {
                sb.Append(" DOB: " + person.Birthdate.ToShortDateString());
            }
            if (person.PatientPerson != null && person.PatientPerson.MedicalRecordNumber != null)
            {
                sb.Append(" MRN: " + person.PatientPerson.MedicalRecordNumber);
            }
            // The suffix is appended as given, with no separator in front; a null suffix adds
            // nothing.
            sb.Append(suffix);
            DisclosureDescription = sb.ToString();
        }
    }
}
