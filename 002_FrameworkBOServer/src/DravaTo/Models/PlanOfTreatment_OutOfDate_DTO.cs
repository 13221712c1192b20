/*
 * Flat record of one treatment plan entry with patient and provider identity, description, perform
 * date, entity type and id, vendor ids, and the source table name.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class PlanOfTreatment_OutOfDate_DTO : IHaveAPatient
    {
        /// <summary>
        /// Unlike most of these models, every id here is a string rather than a Guid, so no Guid
        /// format is checked.
        /// </summary>
        public string PersonUid { get; set; }
        public string PatientExternalId { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string ProviderUid { get; set; }
        public string VisitUid { get; set; }
        public string Description { get; set; }
        public DateTime PerformDate { get; set; }
        public string VendorTreatmentPlanId { get; set; }
        public string EntityType { get; set; }
        public string VendorEntityId { get; set; }
        public string VendorPersonId { get; set; }
        public string VendorPracticeId { get; set; }
        public string VendorProviderId { get; set; }
        public string VendorEncounterId { get; set; }
        /// <summary>
        /// Held as text, while PerformDate is a DateTime, so only PerformDate is typed as a date.
        /// </summary>
        public string VendorModifyDate { get; set; }
        public string TableName { get; set; }
    }
}
