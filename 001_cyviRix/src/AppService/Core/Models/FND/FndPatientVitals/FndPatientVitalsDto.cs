using System.Collections.Generic;
using AppService.Core.Models.Patients.Results;

namespace AppService.Core.Models.FND.FndPatientVitals
{
    public class FndPatientVitalsDto
    {
        public IList<AppService.Core.Models.FND.FndPatientCarePlan.FndObservationGoalDto> Goals { get; set; }
        public ComprehensivePatientVitalsDto Vitals { get; set; }
    }
}
