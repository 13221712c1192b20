/*
 * Result of an eligibility lookup: the request Guid, an optional date, a raw Content string and a
 * PREstatus value.
 */
using System;

namespace AppService.Core.Models.PatientResponsibilityEstimate
{
    public class PatientEligibilityDto
    {
        /// <summary>
        /// Failed is member zero, so an unset Status reads as Failed.
        /// </summary>
        public enum PREstatus
        {
            Failed,
            Fetched,
            HasEligibility,
            NoEligibilityTransmissionJobFound,
            NoInsurancePlanFound,
            NoJobSchedulesFound,
            NoProviderFound,
            Timeout,
            Unknown
        }

        public string Content { get; set; }
        public Guid EligibilityRequestUid { get; set; }
        public DateTime? EligibiltyDate { get; set; }
        public PREstatus Status { get; set; }
    }
}
