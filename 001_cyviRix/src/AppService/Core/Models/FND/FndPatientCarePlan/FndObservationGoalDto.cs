/*
 * Ties a goal value of type GoalObservationValueDto to the ids of an observation item and a
 * patient goal history record.
 */
using System;
using AppService.Core.Models.CarePlan;

namespace AppService.Core.Models.FND.FndPatientCarePlan
{
    public class FndObservationGoalDto
    {
        public GoalObservationValueDto GoalObservationValue { get; set; }
        public Guid ObservationItemUid { get; set; }
        public Guid PatientGoalHistoryUid { get; set; }
    }
}
