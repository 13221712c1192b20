using AppService.Core.Models.Medication;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Util.RxFDB;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Interface for the service NDDDrugScreeningService.
    /// </summary>
    public interface INddDrugScreeningService
    {
        /// <summary>
        /// Performs NDD Drug Screening.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="parameters">The drug screening parameters.</param>
        /// <returns>The results of the NDD drug screening.</returns>
        NddDrugScreeningResults PerformNddDrugScreening(ObjectContext objectContext, DrugScreeningParameters parameters);

        /// <summary>
        /// Performs NDD Drug Screening.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="visit">The visit for which we will check patient drug screening results.</param>
        /// <param name="currentUserId">The current user id.</param>
        /// <returns>The results of the NDD drug screening.</returns>
        NddDrugScreeningResultDto GetNddDrugScreeningResultFromVisitOrPatient(ObjectContext oc, Patient patient, Visit visit, Guid currentUserId);

        /// <summary>
        /// Performs NDD Drug Screening.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="visit">The visit for which to check NDD drug screening results.</param>
        /// <param name="currentUserId">The current user id.</param>
        /// <returns>The results of the NDD drug screening.</returns>
        NddDrugScreeningResultDto GetNddDrugScreeningResultFromVisit(ObjectContext oc, Visit visit, Guid currentUserId);

        /// <summary>
        /// Performs NDD Drug Screening.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="patient">The patient for which we will check patient drug screening results.</param>
        /// <param name="currentUserId">The current user id.</param>
        /// <returns>The results of the NDD drug screening.</returns>
        NddDrugScreeningResultDto GetNddDrugScreeningResultFromPatient(ObjectContext oc, Patient patient, Guid currentUserId);

        /// <summary>
        /// Performs NDD Drug Screening.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="newDrug">The new drug that we are adding to the visit/patient (can be set to null for patient-only lookups).</param>
        /// <param name="drugList">The of all existing drugs for the patient (will be calculated automatically if the patient is set
        /// and the visit is null - if both visit and patient are set, this must be set already).</param>
        /// <param name="patient">The patient for which we are retrieving NDD drug screening results - must be set if the drug list isn't.</param>
        /// <param name="visit">The visit for which we are retrieving NDD drug screening results.</param>
        /// <param name="visitDate">The visit date for which we are retrieving NDD drug screening results
        /// (can be set to DateTime.MinValue for patient-only lookups).</param>
        /// <returns>The results of the NDD drug screening.</returns>
        NddDrugScreeningResultDto GetNddDrugScreeningResults(ObjectContext oc, DrugDto newDrug, List<DrugDto> drugList,
            Patient patient, Visit visit, DateTime visitDate, Guid medicationSIGUid, Guid currentUserId);
    }
}
