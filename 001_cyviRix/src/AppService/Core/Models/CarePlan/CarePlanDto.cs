/*
 * A care plan as three lists: goals, health concerns and interventions.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.CarePlan
{
    public class CarePlanDto
    {
        public List<GoalDto> Goals { get; set; }
        public List<HealthConcernDto> HealthConcerns { get; set; }
        public List<InterventionDto> Interventions { get; set; }
    }
}
