/*
 * Pairs a patient's comprehensive vitals with a list of observation goals, the goal type
 * DstObservationDto holds one of.
 */
using System.Collections.Generic;
using AppService.Core.Models.FND.FndPatientCarePlan;
using AppService.Core.Models.Patients.Results;

namespace AppService.Core.Models.FND.FndPatientVitals
{
    public class FndPatientVitalsDto
    {
        public IList<FndObservationGoalDto> Goals { get; set; }
        public ComprehensivePatientVitalsDto Vitals { get; set; }
    }
}
