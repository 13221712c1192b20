/*
 * Carries one encounter procedure, with its associated diagnosis, as string fields. The patient
 * name and external ID properties satisfy IHaveAPatient, and JsonIgnore keeps them out of
 * Newtonsoft.Json serialization in both directions.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class EncounterProcedureDto : IHaveAPatient
    {
        public string VendorModifyDate;
        public string VendorModifyUserId;
        public string VendorEncounterProcedureId;
        public string VendorProviderId;
        public string SourceCode;
        public string SourceCodeType;
        public string SourceCodeDescription;
        public string Modifier;
        public string AssociatedDxCode;
        public string AssociatedDxDescDescription;
        public string ServiceDate;

        /// <summary>
        /// Exists only in memory; it is absent from the payload.
        /// </summary>
        [JsonIgnore]
        public string PatientFirstName { get; set; }

        [JsonIgnore]
        public string PatientLastName { get; set; }

        [JsonIgnore]
        public string PatientExternalId { get; set; }
    }
}
