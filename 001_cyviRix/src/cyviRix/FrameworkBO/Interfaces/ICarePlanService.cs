/*
 * Reads a patient's care plan data within an object context: care plans, plan lists, visit
 * changes, concern and intervention history, problem diagnoses and recorded observation history.
 * It also searches observation items and problem diagnoses by text. Several methods accept an
 * optional visit uid that defaults to null.
 */
using System.Collections.Generic;
using AppService.Core.Models.CarePlan;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface ICarePlanService
    {
        CarePlanDto GetCarePlan(ObjectContext objectContext, Guid patientUid, Guid patientCarePlanUid, Guid? visitUid = null);
        CarePlanListDto GetCarePlanList(ObjectContext objectContext, Guid patientUid, Guid? visitUid = null);
        /// <summary>
        /// Unlike GetCarePlan, the visit uid is required here.
        /// </summary>
        CarePlanDto GetCarePlanVisitChanges(ObjectContext objectContext, Guid patientId, Guid patientCarePlanUid, Guid visitUid);
        /// <summary>
        /// Concern and intervention histories are keyed by a care plan uid and a grouping uid
        /// rather than by a patient.
        /// </summary>
        IEnumerable<HealthConcernDto> GetHealthConcernHistory(ObjectContext objectContext, Guid patientCarePlanUid, Guid groupingUid, Guid? visitUid = null);
        IEnumerable<InterventionDto> GetInterventionHistory(ObjectContext objectContext, Guid patientCarePlanUid, Guid groupingUid, Guid? visitUid = null);
        IEnumerable<PatientProblemDiagnosisItemDto> GetPatientProblemDiagnosisList(ObjectContext objectContext, Guid patientId, Guid? visitUid = null);
        IEnumerable<PatientObservationValueDto> GetRecordedPatientObservationHistory(ObjectContext objectContext, Guid patientUid, Guid observationItemUid, DateTime? fromDate = null);
        IEnumerable<SearchResultObservationDto> SearchListObservationItem(ObjectContext objectContext, string search, int top, bool contains);
        /// <summary>
        /// Same search shape as SearchListObservationItem, plus a patient id and an optional visit
        /// uid.
        /// </summary>
        IEnumerable<PatientProblemDiagnosisItemDto> SearchPatientProblemDiagnosis(ObjectContext objectContext, Guid patientId, string search, int top, bool contains, Guid? visitUid = null);
    }
}
