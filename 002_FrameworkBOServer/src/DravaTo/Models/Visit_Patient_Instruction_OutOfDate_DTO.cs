/*
 * Flat row holding one patient instruction text for an assessment and encounter, with patient
 * identity and inactive flag, provider names and Guid, and the modify date.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Visit_Patient_Instruction_OutOfDate_DTO: IHaveAPatient
    {
        public Guid VendorAssessmentId { get; set; }
        /// <summary>
        /// Free text, with no length or format check in this type.
        /// </summary>
        public string PatientInstruction {get; set; }
        public Guid VendorEncounterId { get; set; }
        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }
        public Guid ProviderUid { get; set; }
        public string ProviderFirstName { get; set; }
        public string ProviderLastName { get; set; }
        public DateTime VendorModifyDate { get; set; }
    }
}
