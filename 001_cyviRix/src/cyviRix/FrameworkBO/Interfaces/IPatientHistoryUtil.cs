using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Methods for retrieving patient medications for the Patient List SP
    /// </summary>
    public interface IPatientHistoryUtil
    {
        /// <summary>
        /// Gets the patient takes no medication history.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="patientUid">The patient uid.</param>
        /// <returns></returns>
        PatientHistory GetPatientTakesNoMedication(ObjectContext objectContext, Guid patientUid);

        /// <summary>
        /// Determines whether [has active meds] [the specified object context].
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="patientUid">The patient uid.</param>
        /// <param name="visitUid">The visit uid.</param>
        /// <param name="visitDate">The visit date.</param>
        /// <returns>
        ///   <c>true</c> if [has active meds] [the specified object context]; otherwise, <c>false</c>.
        /// </returns>
        bool HasActiveMeds(ObjectContext objectContext, Guid patientUid, Guid visitUid, NeoDate visitDate);

        /// <summary>
        /// Sets the patient takes no medication.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="patientUid">The patient uid.</param>
        /// <param name="visitUid">The visit uid.</param>
        /// <param name="visit">The visit.</param>
        /// <param name="visitDate">The visit date.</param>
        /// <param name="patientTakesNoMedication">if set to <c>true</c> [patient takes no medication].</param>
        void SetPatientTakesNoMedication(ObjectContext objectContext, Guid patientUid, Guid visitUid,
            Visit visit, NeoDate visitDate, bool patientTakesNoMedication);
    }
}
