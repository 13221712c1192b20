/*
 * Holds the columns of a record disclosure audit entry: who disclosed what to whom, the reason,
 * the disclosure and request dates, and links to patient, visit, recipient and attachment group by
 * Guid. Values go through EntityObject's GetValue and SetValue. The nested enums type the method,
 * type, recipient, portal flag and status columns. The class is abstract, so it is only
 * instantiated through RecordDisclosureAudit.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class RecordDisclosureAuditBase : EntityObject
    {
        public Guid RecordDisclosureAuditUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DisclosedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string DisclosedBy { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DisclosedTo { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DisclosedToDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DisclosureDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DisclosureReason { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid DisclosureReasonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DisclosureRecipientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public NeoDate DisclosureDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public NeoDate RequestedDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public IsPortals IsPortal { get { return GetValue<IsPortals>(); } set { SetValue(value); } }
        public DisclosureMethods DisclosureMethod { get { return GetValue<DisclosureMethods>(); } set { SetValue(value); } }
        public DisclosureTypes DisclosureType { get { return GetValue<DisclosureTypes>(); } set { SetValue(value); } }
        public RecipientTypes RecipientType { get { return GetValue<RecipientTypes>(); } set { SetValue(value); } }
        public Statuss Status { get { return GetValue<Statuss>(); } set { SetValue(value); } }
        public string DocumentName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid AttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Each member of these enums has an explicit number, so reordering members leaves their
        /// integer values unchanged. In every enum here except RecipientTypes, the zero member is
        /// also the default; for example, default(DisclosureMethods) is PaperPlusPDF.
        /// </summary>
        public enum DisclosureMethods { PaperPlusPDF = 0, Screen = 1, Electronic = 2, Fax = 3, Print = 4, Email = 5, SaveToFile = 6 }
        public enum DisclosureTypes { FullMedicalRecord = 0, Consult = 1, Export = 2, ThirdPartyDisclosure = 3, Disclosure = 4, ClinicalSummary = 5, Undefined = 6, Cda = 7 }
        public enum IsPortals { No = 0, IsPortal = 1 }
        /// <summary>
        /// None is -1, so a default or zero value is PatientorGuardian, not None, and None has to
        /// be assigned explicitly.
        /// </summary>
        public enum RecipientTypes { None = -1, PatientorGuardian = 0, Other = 1, Provider = 2, MedicalServicesProvider = 3, ThirdPartyProvider = 4, APServiceSite = 5, Patient = 6, EDDProspectivePatient = 7, ServiceSite = 8 }
        /// <summary>
        /// Released is the only member, and it is also the default value 0.
        /// </summary>
        public enum Statuss { Released = 0 }
    }
}
