/*
 * Holds one patient's allergy history entry with the patient's identity fields, coded allergy and
 * reaction details, and two separate modification times: one for the history row and one for its
 * detail row.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Allergy_OutOfDate_DTO : FrameworkBO.Server.InteliChart.Infrastructure.IHaveAPatient
    {
        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }
        public Guid PatientHistoryUid { get; set; }
        public Guid? ProviderUid { get; set; }
        public Guid? VisitUid { get; set; }
        public string SNOMEDAllergySourceTypeCtCode { get; set; }
        public string SourceDescription { get; set; }
        public string AllergyCodeName { get; set; }
        public string AllergyCodeSystemType { get; set; }
        public string ReactionDescription { get; set; }
        public string ReactionCodeName { get; set; }
        public string ReactionCodeSystemType { get; set; }
        /// <summary>
        /// Onset and end dates are plain strings, not DateTime, so any format check or parsing is
        /// left to the code that reads them.
        /// </summary>
        public string OnsetDate { get; set; }
        public DateTime ReportedDate { get; set; }
        public bool IsActive { get; set; }
        public bool IsDisplayed { get; set; }
        public string EndDate { get; set; }
        /// <summary>
        /// A plain int status; no enum here limits its values.
        /// </summary>
        public int AllergyStatus { get; set; }
        public DateTime AllergyHistoryLastModifiedDateTime { get; set; }
        public DateTime AllergyHistoryDetailLastModifiedDateTime { get; set; }
    }
}
