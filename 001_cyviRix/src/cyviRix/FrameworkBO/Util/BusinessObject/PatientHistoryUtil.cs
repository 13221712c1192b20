/*
 * Adapts the IPatientHistoryUtil interface onto static PatientHistory methods. Each member
 * forwards its arguments unchanged and returns whatever the static call returns, so an instance
 * holds no state of its own.
 */
namespace cyviRix.FrameworkBO.Util.BusinessObject
{
    using System;
    using cyviRix.FrameworkBO.Interfaces;
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;

    public class PatientHistoryUtil : IPatientHistoryUtil
    {
        public PatientHistory GetPatientTakesNoMedication(ObjectContext objectContext, Guid patientUid)
        {
            return PatientHistory.GetPatientTakesNoMedication( objectContext, patientUid );
        }

        public bool HasActiveMeds(ObjectContext objectContext, Guid patientUid, Guid visitUid, NeoDate visitDate)
        {
            // The last two arguments of the static call are always passed as null, because this
            // wrapper gives its callers no way to supply them.
            return PatientHistory.HasActiveMeds( objectContext, patientUid, visitUid, visitDate, null, null );
        }

        public void SetPatientTakesNoMedication(ObjectContext objectContext, Guid patientUid, Guid visitUid,  cyviRix.Prm.BusinessObject.Visit visit, NeoDate visitDate, bool patientTakesNoMedication)
        {
            PatientHistory.SetPatientTakesNoMedication( objectContext, patientUid, visitUid, visit, visitDate, patientTakesNoMedication );
        }
    }
}
