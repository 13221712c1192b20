/*
 * Identifies a patient by id, name, MRN, phone, insurance carrier and language. The date of birth
 * is held as text, with flags for whether an interpreter or translator is required.
 */
using System;

namespace AppService.Core.Models.Visits
{
    public class PatientIdentifierDto
    {
        public string DateOfBirth { get; set; }
        public string InsuranceCarrierName { get; set; }
        public bool InterpreterRequired { get; set; }
        public string LanguageName { get; set; }
        public string MRN { get; set; }
        public Guid PatientId { get; set; }
        public string PatientName { get; set; }
        public string PhoneNumber { get; set; }
        public bool TranslatorRequired { get; set; }
    }
}
