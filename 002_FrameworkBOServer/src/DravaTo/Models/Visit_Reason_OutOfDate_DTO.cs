/*
 * Flat row for one visit's symptom entry (CCSymptomName), with patient identity, provider names
 * and Guid, and separate modify times for the visit and for the visit reason.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Visit_Reason_OutOfDate_DTO : IHaveAPatient
    {
        public Guid VisitUid { get; set; }
        /// <summary>
        /// Held as text, while the modify and transmission times are DateTime values.
        /// </summary>
        public string EncounterDate { get; set; }
        
        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }

        public Guid ProviderUid { get; set; }
        public string ProviderFirstName { get; set; }
        public string ProviderLastName { get; set; }

        public Guid VisitCCUid { get; set; }
        public string CCSymptomName { get; set; }
        /// <summary>
        /// Visit changes and visit-reason changes are tracked by two independent date and user
        /// pairs. The user ids are nullable, but the dates default to DateTime.MinValue.
        /// </summary>
        public DateTime VisitLastModifiedDate{ get; set; }
        public Guid? VisitLastModifiedByUid { get; set; }
        public DateTime VisitReasonLastModifiedDate { get; set; }
        public Guid? VisitReasonLastModifiedByUid { get; set; }
        public DateTime LastSuccessfulTransmissionDateUTC { get; set; }
    }
}
