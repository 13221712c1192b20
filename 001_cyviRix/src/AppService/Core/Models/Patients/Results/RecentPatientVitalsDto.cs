using System.Collections.Generic;

namespace AppService.Core.Models.Patients.Results
{
    public class RecentPatientVitalsDto
    {
        public class VitalObservation
        {
        }

        public List<VitalColumnDto> Columns { get; set; }
        public int Rows { get; set; }
        public List<VitalRowDto<AppService.Core.Models.Patients.Results.RecentPatientVitalsDto.VitalObservation>> VitalObservation.Rows { get; set; }
    }
}
