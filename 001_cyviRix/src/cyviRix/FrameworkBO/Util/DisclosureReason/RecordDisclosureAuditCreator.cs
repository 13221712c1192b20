/*
 * Creates a disclosure audit row through the factory in the caller's object context, copies every
 * field of the creation data onto it, and writes the row's uid back into the data object. The
 * second overload first sets the patient and builds the patient description from the person found
 * by uid, then hands over to the first. Nothing is saved here, so the row is stored only when the
 * caller saves the context.
 */
using System;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.DisclosureReason
{
    /// <summary>
    /// Records a disclosure of a patient's record as a RecordDisclosureAudit row in the caller's context (the caller saves).
    /// </summary>
    public class RecordDisclosureAuditCreator : IRecordDisclosureAuditCreator
    {
        public void CreateAudit(ObjectContext objectContext, RecordDisclosureAuditCreationData rdacd)
        {
            // The row's uid is read back once all fields are copied, so callers that need to link
            // to the audit take it from the data object afterwards.
            RecordDisclosureAudit audit = new RecordDisclosureAuditFactory(objectContext).CreateObject();
            audit.PatientUid = rdacd.PatientUid;
            audit.VisitUid = rdacd.VisitUid;
            audit.AttachmentGroupUid = rdacd.AttachmentGroupUid;
            audit.DisclosedByUid = rdacd.DisclosedByUid;
            audit.DisclosedBy = rdacd.DisclosedBy;
            audit.DisclosedTo = rdacd.DisclosedTo;
            audit.DisclosedToDescription = rdacd.DisclosedToDescription;
            audit.DisclosureDescription = rdacd.DisclosureDescription;
            audit.DisclosureReason = rdacd.DisclosureReason;
            audit.DisclosureReasonUid = rdacd.DisclosureReasonUid;
            audit.DisclosureRecipientUid = rdacd.DisclosureRecipientUid;
            audit.DisclosureDate = rdacd.DisclosureDate;
            audit.RequestedDate = rdacd.RequestedDate;
            audit.IsPortal = rdacd.IsPortal;
            audit.DisclosureMethod = rdacd.DisclosureMethod;
            audit.DisclosureType = rdacd.DisclosureType;
            audit.RecipientType = rdacd.RecipientType;
            audit.Status = rdacd.Status;
            audit.DocumentName = rdacd.DocumentName;
            rdacd.RecordDisclosureAuditUid = audit.RecordDisclosureAuditUid;
        }

        /// <summary>
        /// The patientUid argument replaces any patient already set on the data, and the
        /// description is rebuilt, so values set there beforehand are lost.
        /// </summary>
        public void CreateAudit(ObjectContext objectContext, Guid patientUid, DiscloseAuditData dad, string suffix = null)
        {
            dad.PatientUid = patientUid;
            // The description comes from the person looked up by uid in this same context, with
            // the optional suffix appended.
            dad.FillInDisclosureDescription(new PersonFactory(objectContext).FindObject(patientUid), suffix);
            CreateAudit(objectContext, dad);
        }
    }
}
