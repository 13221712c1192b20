/*
 * One problem or diagnosis entry tied to a visit. It carries both Icd9Code and Icd10Code, onset
 * details as strings, and ordering and state flags. Every Guid except OnsetTimeFrameId and
 * VisitTypeId is non-nullable, so an unset one defaults to Guid.Empty.
 */
using System;

namespace AppService.Core.Models.Patients
{
    public class PatientProblemDiagnosisDto
    {
        /// <summary>
        /// Not nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public DateTime Date { get; set; }
        public string Description { get; set; }
        public string DiagnosisId { get; set; }
        public Guid DiseaseId { get; set; }
        /// <summary>
        /// A sort key; nothing here checks that it is unique.
        /// </summary>
        public int DisplayOrder { get; set; }
        public string Duration { get; set; }
        public string Icd10Code { get; set; }
        public string Icd9Code { get; set; }
        public bool IsActive { get; set; }
        public bool IsProblem { get; set; }
        public Guid ItemId { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public string OnsetTimeFrameAnswer { get; set; }
        public string OnsetTimeFrameDate { get; set; }
        public Guid? OnsetTimeFrameId { get; set; }
        public string OnsetTimeFrameValue { get; set; }
        public Guid Uid { get; set; }
        public Guid VisitId { get; set; }
        public bool VisitIsCompleted { get; set; }
        public Guid? VisitTypeId { get; set; }
    }
}
