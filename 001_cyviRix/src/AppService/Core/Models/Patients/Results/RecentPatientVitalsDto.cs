/*
 * A lighter vitals grid. Each cell holds its column, an in-range flag and a single preformatted
 * string Value, while the rows reuse the generic VitalRowDto.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.Patients.Results
{
    public class RecentPatientVitalsDto
    {
        public class VitalObservation
        {
            public VitalColumnDto Column { get; set; }
            public bool IsInRange { get; set; }
            public string Value { get; set; }
        }

        public List<VitalColumnDto> Columns { get; set; }
        public List<VitalRowDto<VitalObservation>> Rows { get; set; }
    }
}
