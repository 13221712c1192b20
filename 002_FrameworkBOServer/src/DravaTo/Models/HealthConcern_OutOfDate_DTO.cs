/*
 * Flat record of one patient health concern, with patient identity and inactive flag, description,
 * reporting date, optional provider and encounter Guids, and a last-modified time.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class HealthConcern_OutOfDate_DTO : IHaveAPatient
    {
        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable int, so an absent concern type stays null instead of reading as 0.
        /// </summary>
        public int? ConcernType { get; set; }
        public Guid? VendorEntityId { get; set; }
        public Guid PatientCP_HealthConcernHistoryUid { get; set; }
        /// <summary>
        /// Kept apart from PatientCP_HealthConcernHistoryUid; this type sets up no link between the
        /// two values.
        /// </summary>
        public Guid GroupingUid { get; set; }
        public DateTime ReportedDate { get; set; }
        public Guid? VendorProviderId { get; set; }
        public Guid? VendorEncounterId { get; set; }
        public DateTime HealthConcernLastModifiedDateTime { get; set; }
    }
}
