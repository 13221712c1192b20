/*
 * Describes one care plan goal with a target date string, code, text fields, optional severity,
 * status and actions. The actions start as an empty list.
 */
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveCarePlan_SaveGoalDto
    {
        public string TargetCompletionDate { get; set; }
        public SystemCodeDto Code { get; set; }
        public string Category { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public CarePlanSeverity? Severity { get; set; }
        public CarePlanStatus Status { get; set; }
        public IList<CareActionDto> Actions { get; set; } = new List<CareActionDto>();
    }
}
