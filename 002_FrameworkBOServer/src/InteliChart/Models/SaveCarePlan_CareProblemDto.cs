/*
 * Describes one care problem with its vendor id, code, a created date string, text fields,
 * optional severity, status and goals.
 */
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveCarePlan_CareProblemDto
    {
        public string VendorProblemId { get; set; }
        public SystemCodeDto Code { get; set; }
        public string CreatedDate { get; set; }
        public string Category { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public CarePlanSeverity? Severity { get; set; }
        public CarePlanStatus Status { get; set; }
        /// <summary>
        /// Starts as an empty list, so a problem without goals needs no extra setup.
        /// </summary>
        public IList<SaveCarePlan_SaveGoalDto> Goals { get; set; } = new List<SaveCarePlan_SaveGoalDto>();
    }
}
