using System;

namespace AppService.Core.Models.FND.FndPatientCarePlan
{
    public class FndObservationGoalDto
    {
        public AppService.Core.Models.CarePlan.GoalObservationValueDto GoalObservationValue { get; set; }
        public Guid ObservationItemUid { get; set; }
        public Guid PatientGoalHistoryUid { get; set; }
    }
}
