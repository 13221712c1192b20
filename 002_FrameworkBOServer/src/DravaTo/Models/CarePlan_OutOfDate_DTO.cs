/*
 * Flat record of a patient's care plan with the patient's names and external id, the plan name,
 * and optional visit, provider and encounter Guids.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class CarePlan_OutOfDate_DTO : IHaveAPatient
    {
        public Guid PersonUid { get; set; }
        public string PatientLastName { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientExternalId { get; set; }
        public Guid PatientCP_CarePlanUid { get; set; }
        public Guid? VisitUid { get; set; }
        public Guid? ProviderUid { get; set; }
        public string CarePlanName { get; set; }
        /// <summary>
        /// Nullable like VisitUid and ProviderUid, so these three links may be absent while the
        /// person and plan Guids are always present.
        /// </summary>
        public Guid? VendorEncounterId { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }
}
