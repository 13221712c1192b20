using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class RecordDisclosureAuditBase : EntityObject
    {
        public Guid AttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public enum DisclosureMethods { PaperPlusPDF = 0, Screen = 1, Electronic = 2, Fax = 3, Print = 4, Email = 5, SaveToFile = 6 }
        public enum DisclosureTypes { FullMedicalRecord = 0, Consult = 1, Export = 2, ThirdPartyDisclosure = 3, Disclosure = 4, ClinicalSummary = 5, Undefined = 6, Cda = 7 }
        public enum IsPortals { No = 0, IsPortal = 1 }
        public enum RecipientTypes { PatientorGuardian = 0, Other = 1, Provider = 2, MedicalServicesProvider = 3, ThirdPartyProvider = 4, APServiceSite = 5, Patient = 6, EDDProspectivePatient = 7 }
        public enum Statuss { Released = 0 }
    }
}
