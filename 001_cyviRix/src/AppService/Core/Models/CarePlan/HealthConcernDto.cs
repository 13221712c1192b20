/*
 * One care plan health concern: text, risk flag, status and notes, Guids for patient, plan, visit
 * and history record, and related goals, observations, history items and problem diagnoses.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.CarePlan
{
    public class HealthConcernDto
    {
        public string Concern { get; set; }
        public Guid GroupingUid { get; set; }
        public bool IsRisk { get; set; }
        public string Notes { get; set; }
        public Guid PatientCarePlanUid { get; set; }
        public Guid PatientHealthConcernsHistoryUid { get; set; }
        public List<PatientObservationValueDto> PatientObservationItems { get; set; }
        public Guid PatientUid { get; set; }
        public string ReasonForDelete { get; set; }
        public List<Guid> RelatedGoalGroupingUids { get; set; }
        public List<PatientHistoryItemDto> RelatedPatientHistory { get; set; }
        public List<PatientProblemDiagnosisItemDto> RelatedPatientProblemDiagnoses { get; set; }
        public Guid StatusUid { get; set; }
        /// <summary>
        /// TableName and TableId form a pair, like the same fields of SearchResultHealthConcernDto.
        /// </summary>
        public Guid TableId { get; set; }
        public string TableName { get; set; }
        public DateTime? VisitDate { get; set; }
        public Guid VisitId { get; set; }
    }
}
