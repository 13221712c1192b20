/*
 * Puts the IVisitUtil interface in front of static Visit methods that add, fetch and remove a
 * visit's patient monograph; each member passes the visit uid and medication SIG straight through
 * and keeps no state.
 */
namespace cyviRix.FrameworkBO.Util.BusinessObject
{
    using System;
    using cyviRix.FrameworkBO.Interfaces;
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;

    public class VisitUtil : IVisitUtil
    {
        public VisitEduForm AddPatientMonograph(Guid visitUid, MedicationSIG medicationSig)
        {
            return Visit.AddPatientMonograph( visitUid, medicationSig );
        }

        public VisitEduForm GetPatientMonograph(Guid visitUid, MedicationSIG medicationSig)
        {
            return Visit.GetPatientMonograph( visitUid, medicationSig );
        }

        public void RemovePatientMonograph(Guid visitUid, MedicationSIG medicationSig)
        {
            Visit.RemovePatientMonograph( visitUid, medicationSig );
        }
    }
}
