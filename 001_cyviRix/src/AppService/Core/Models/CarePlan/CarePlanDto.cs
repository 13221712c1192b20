using System.Collections.Generic;

namespace AppService.Core.Models.CarePlan
{
    public class CarePlanDto
    {
        public IList<SaveCarePlan_SaveGoalDto> Goals { get; set; }
        public object HealthConcerns { get; set; }
        public object Interventions { get; set; }
    }
}
