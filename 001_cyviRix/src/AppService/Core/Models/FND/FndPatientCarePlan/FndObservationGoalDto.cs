using System;

namespace AppService.Core.Models.FND.FndPatientCarePlan
{
    public class FndObservationGoalDto
    {
        public string GoalObservationValue { get; set; }
        public Guid? ObservationItemUid { get; set; }
        public Guid PatientGoalHistoryUid { get; set; }
    }
}
