using System.Collections.Generic;

namespace AppService.Core.Models.FND.FndPatientVitals
{
    public class FndPatientVitalsDto
    {
        public IList<AppService.Core.Models.FND.FndPatientCarePlan.FndObservationGoalDto> Goals { get; set; }
        public AppService.Core.Models.Patients.Results.ComprehensivePatientVitalsDto Vitals { get; set; }
    }
}
