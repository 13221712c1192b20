using System.Collections.Generic;

namespace AppService.Core.Models.Patients.Results
{
    public class ComprehensivePatientVitalsDto
    {
        public List<VitalColumnDto> Columns { get; set; }
        public object Rows { get; set; }
    }
}
