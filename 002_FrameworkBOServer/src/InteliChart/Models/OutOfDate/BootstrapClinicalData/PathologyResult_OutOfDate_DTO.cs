/*
 * Pathology result with typed values: a Guid result ID and DateTime modify and observation dates.
 * SavePathologyResultDto carries the same data, but with string dates and a SystemCodeDto test
 * code. Converting between the two means parsing or formatting those fields.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models.OutOfDate.BootstrapClinicalData
{
    public class PathologyResult_OutOfDate_DTO
    {
        public string VendorPersonId { get; set; }
        public string VendorPracticeId { get; set; }

        /// <summary>
        /// Guid, so it cannot be null and defaults to Guid.Empty.
        /// </summary>
        public Guid VendorPathologyResultId { get; set; }
        public string VendorOrderingProviderId { get; set; }
        public string VendorEncounterId { get; set; }
        public DateTime VendorModifyDate { get; set; }

        public string TestCode { get; set; }
        public string TestDescription { get; set; }

        public DateTime ObservationDate { get; set; }

        public string ResultNarrative { get; set; }

        public string ResultFlags { get; set; }

        public string VendorLaboratoryId { get; set; }
    }
}
