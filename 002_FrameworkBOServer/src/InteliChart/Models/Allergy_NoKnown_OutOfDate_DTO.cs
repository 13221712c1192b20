/*
 * Carries one patient's no-known-allergy record as flat properties, with the patient's names,
 * external id and inactive flag next to it, and is marked as patient-bearing through
 * IHaveAPatient.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Allergy_NoKnown_OutOfDate_DTO : FrameworkBO.Server.InteliChart.Infrastructure.IHaveAPatient
    {
        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }
        /// <summary>
        /// Nullable, so a record without a source type holds null rather than zero.
        /// </summary>
        public int? NoKnownAllergySourceType { get; set; }
        public Guid VendorAllergyId { get; set; }
        public Guid? ProviderUid { get; set; }
        public Guid? VisitUid { get; set; }
        public DateTime ReportedDate { get; set; }
        public DateTime AllergyNoKnownLastModifiedDateTime { get; set; }
    }
}
