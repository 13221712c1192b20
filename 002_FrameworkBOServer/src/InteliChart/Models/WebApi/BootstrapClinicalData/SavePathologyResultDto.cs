/*
 * Pathology result payload. Dates are strings, and the test code is a SystemCodeDto with name and
 * code system. PathologyResult_OutOfDate_DTO uses DateTime dates and a plain string code instead.
 * The result ID is a Guid in both, so here it defaults to Guid.Empty.
 */
using System;
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Models.WebApi.BootstrapClinicalData
{
    public class SavePathologyResultDto : VendorIdBase
    {
        public string VendorPersonId { get; set; }
        public string VendorPracticeId { get; set; }
        /// <summary>
        /// A Guid, so a missing value arrives as Guid.Empty rather than null.
        /// </summary>
        public Guid VendorPathologyResultId { get; set; }
        public string VendorOrderingProviderId { get; set; }
        public string VendorEncounterId { get; set; }
        public string VendorModifyDate { get; set; }

        public SystemCodeDto TestCode { get; set; }

        public string TestDescription { get; set; }

        public string ObservationDate { get; set; }

        public string ResultNarrative { get; set; }

        public string ResultFlags { get; set; }

        public string VendorLaboratoryId { get; set; }
    }
}
