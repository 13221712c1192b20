using AppService.Core.Models.CarePlan;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.CarePlan
{
    /// <summary>
    /// Interface for care plan service.
    /// </summary>
    public interface ICarePlanService
    {
        /// <summary>
        /// Returns the CarePlanDto that corresponds to the given patientUid and carePlanId, accounting for the optionally given visitUid.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="patientUid">The patient UID.</param>
        /// <param name="patientCarePlanUid">The patient care plan UId.</param>
        /// <param name="visitUid">The visit UID this care plan was opened from, if it was opened as part of a visit.</param>
        /// <returns>Returns the CarePlanDto that corresponds to the given patientUid and carePlanId, accounting for the optionally given visitUid.</returns>
        CarePlanDto GetCarePlan(ObjectContext objectContext, Guid patientUid, Guid patientCarePlanUid, Guid? visitUid = null);

        /// <summary>
        /// Returns the CarePlanListDto of care plans for the given patieint.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="patientUid">The patient UID.</param>
        /// <param name="visitUid">The visit UID this care plan was opened from, if it was opened as part of a visit.</param>
        /// <param name="patientCarePlanUids">The pateint's care plans' uids that should be returned.</param>
        /// <returns>Returns the CarePlanListDto of care plans for the given patieint.</returns>
        CarePlanListDto GetCarePlanList(ObjectContext objectContext, Guid patientUid, Guid? visitUid = null, List<Guid> patientCarePlanUids = null);

        /// <summary>
        /// Returns the CarePlanDto that corresponds to the given patientUid and carePlanId details at the time the given visit was conducted
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="patientId">The patient UID.</param>
        /// <param name="patientCarePlanUid">The patient care plan UID.</param>
        /// <param name="visitUid">The relevant visit.</param>
        /// <returns>The CarePlanDto that corresponds to the given patientUid and carePlanId details at the time the given visit was conducted</returns>
        CarePlanDto GetCarePlanVisitChanges(ObjectContext objectContext, Guid patientId, Guid patientCarePlanUid, Guid visitUid);

        /// <summary>
        /// Returns a list of HealthConcernDto's.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="patientCarePlanUid">The patient care plan UID.</param>
        /// <param name="groupingUid">The grouping of health concerns to retrieve.</param>
        /// <param name="visitUid">The relevant visit.</param>
        /// <returns>A list of HealthConcernDto's.</returns>
        IEnumerable<HealthConcernDto> GetHealthConcernHistory(ObjectContext objectContext, Guid patientCarePlanUid, Guid groupingUid, Guid? visitUid = null);

        /// <summary>
        /// Returns a list of InterventionDto's.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="patientCarePlanUid">The patient care plan UID.</param>
        /// <param name="groupingUid">The grouping of interventions to retrieve.</param>
        /// <param name="visitUid">The relevant visit.</param>
        /// <returns>A list of InterventionDto's.</returns>
        IEnumerable<InterventionDto> GetInterventionHistory(ObjectContext objectContext, Guid patientCarePlanUid, Guid groupingUid, Guid? visitUid = null);

        /// <summary>
        /// Returns a list of PatientProblemDiagnosisItemDto's for the PatientAddProblemDiagnosis dialog list.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="patientId">The uid of the patient.</param>
        /// <param name="visitUid">The uid of the visit if the patient is being viewed from one.</param>
        /// <returns>A list of PatientProblemDiagnosisItemDto's.</returns>
        IEnumerable<PatientProblemDiagnosisItemDto> GetPatientProblemDiagnosisList(ObjectContext objectContext, Guid patientId, Guid? visitUid = null);

        /// <summary>
        /// Returns the list of PatientObservationValueDto's associated to the given grouping key going back the given number of days.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="patientUid">The patient UID.</param>
        /// <param name="observationItemUid">The logical grouping identifier of the observation history to return.</param>
        /// <param name="fromDate">The date that history up to (including) should be pulled from all of the given entity types.</param>
        /// <returns>The PatientObservationValueDto list associated to the given grouping key, ordered by recentness.</returns>
        IEnumerable<PatientObservationValueDto> GetRecordedPatientObservationHistory(ObjectContext objectContext, Guid patientUid, Guid observationItemUid, DateTime? fromDate = null);

        /// <summary>
        /// Searches the list od SearchResultObservationDto's based out of "search" parameter.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="search">The search criteria.</param>
        /// <param name="top">The amount of records to retrieve.</param>
        /// <returns>A list of SearchResultObservationDto's.</returns>
        IEnumerable<SearchResultObservationDto> SearchListObservationItem(ObjectContext objectContext, string search, int top, bool contains);

        /// <summary>
        /// Searches the PatientProblemDiagnosisItemDto's for the PatientAddProblemDiagnosis dialog list.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="patientId">The uid of the patient.</param>
        /// <param name="search">The search string.</param>
        /// <param name="top">The amount of records to retrieve.</param>
        /// <param name="visitUid">The uid of the visit if the patient is being viewed from one.</param>
        /// <returns>A list of PatientProblemDiagnosisItemDto's.</returns>
        IEnumerable<PatientProblemDiagnosisItemDto> SearchPatientProblemDiagnosis(ObjectContext objectContext, Guid patientId, string search, int top, bool contains, Guid? visitUid = null);

        /// <summary>
        /// Gets a snapshot of goal data (PatientCP_GoalHistory) that was recorded at the time a given visit was signed.
        /// This method searches for the goal data (PatientCP_GoalHistory) created from that visit and closes that in a new PatientCP_GoalHistory UID.
        /// This retrieves and clones that data asscociated with the new UID.
        /// </summary>
        /// <param name="objectContext">The object cotext</param>
        /// <param name="PatientCP_GoalHistoryUid">The UID of the goal (PatientCP_GoalHistory ) that wuill be cloned.</param>
        /// <returns>The cloned PatientCP_GoalHistory about a given visit.</returns>
        PatientCP_GoalHistory GetGoalHistoryFromGoalHistoryUid(ObjectContext objectContext, Guid PatientCP_GoalHistoryUid);
    }
}
