/*
 * A diagnosis reference for a prescription: Icd9 and Icd10 codes, a description, a display order
 * and a Guid id.
 */
using System;

namespace AppService.Core.Models.Patients
{
    public class PrescriptionDiagnosisDto
    {
        public string Description { get; set; }
        public string DiagnosisId { get; set; }
        public int DisplayOrder { get; set; }
        public string Icd10Code { get; set; }
        public string Icd9Code { get; set; }
        public Guid Id { get; set; }
    }
}
