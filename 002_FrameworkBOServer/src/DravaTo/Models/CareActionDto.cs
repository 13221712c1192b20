/*
 * Describes one care action: who requested it, a target date kept as text, a coded value, optional
 * CDA mood and activity types, text fields and severity.
 */
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class CareActionDto
    {
        public string RequestedByVendorUserId { get; set; }

        public string TargetCompletionDate { get; set; }

        public SystemCodeDto Code { get; set; }

        public CdaActMoodCodeType? CdaActMoodCodeType { get; set; }

        public CdaPlanOfCareActivityType? CdaPlanOfCareActivityType { get; set; }

        public string Category { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public CarePlanSeverity? Severity { get; set; }

        /// <summary>
        /// The only enum here that is not nullable, so an unset Status takes the enum's zero value
        /// instead of null.
        /// </summary>
        public CarePlanStatus Status { get; set; }
    }
}
