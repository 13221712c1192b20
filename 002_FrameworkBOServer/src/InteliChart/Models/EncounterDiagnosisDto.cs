/*
 * Carries one encounter diagnosis as plain string fields. The three patient properties satisfy
 * IHaveAPatient, but JsonIgnore keeps Newtonsoft.Json from writing or reading them.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class EncounterDiagnosisDto : IHaveAPatient
    {
        public string VendorProviderId;
        public string VendorEncounterDiagnosisId;
        public string ReportedDate;
        public string SourceDxCode;
        public string SourceDxType;
        public string VendorModifyUserId;
        public string SourceDxDescription;
        public string VendorModifyDate;
        public string SnomedCode;

        /// <summary>
        /// Set only in memory; it never appears in the JSON.
        /// </summary>
        [JsonIgnore]
        public string PatientFirstName { get; set; }

        [JsonIgnore]
        public string PatientLastName { get; set; }

        [JsonIgnore]
        public string PatientExternalId { get; set; }
    }
}
