/*
 * Gets, adds or removes the patient education monograph form tied to a medication sig on a visit,
 * keyed by the visit id.
 */
using System;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces
{
   public interface IVisitUtil
   {
      VisitEduForm GetPatientMonograph(Guid visitUid, MedicationSIG medicationSig);
      VisitEduForm AddPatientMonograph(Guid visitUid, MedicationSIG medicationSig);
      void RemovePatientMonograph(Guid visitUid, MedicationSIG medicationSig);
   }
}
