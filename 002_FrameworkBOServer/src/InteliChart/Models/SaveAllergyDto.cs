/*
 * The allergy record to be saved, built on VendorIdBase. It holds vendor ids for person, practice,
 * provider, encounter and allergy, plus source, reaction, severity, status and coded values. All
 * dates are strings, so their format is set by whoever fills the fields.
 */
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveAllergyDto : VendorIdBase
    {
        public string VendorPersonId;
        public string VendorPracticeId;
        public string VendorProviderId;
        public string VendorAllergyId;
        /// <summary>
        /// RCopia Field = sourceDescription
        /// </summary>
        public string SourceDescription;
        /// <summary>
        /// RCopia Field = sourceType
        /// </summary>
        public string SNOMEDAllergySourceTypeCtCode;
        public string ReactionDescription;
        public string OnsetDate;
        /// <summary>
        /// Plain bools default to false when not assigned.
        /// </summary>
        public bool IsActive;
        public bool IsDisplayed;
        public string EndDate;
        public string ReportedDate;
        public string VendorEncounterId;
        public string SNOMEDSeverityCode;
        /// <summary>
        /// The allergy and its reaction each hold a SystemCodeDto, which may be null when not
        /// assigned.
        /// </summary>
        public SystemCodeDto AllergyCode;
        public SystemCodeDto AllergyReactionCode;
        public string VendorModifyDate;
        /// <summary>
        /// RCopia Active = 1, Inactive = 2, Resolved = 3
        /// </summary>
        public int AllergyStatus;
    }
}
