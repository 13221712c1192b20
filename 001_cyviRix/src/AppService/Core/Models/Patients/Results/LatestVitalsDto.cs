using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Patients.Results
{
    public class LatestVitalsDto
    {
        public class VitalValueDto
        {
        }

        public Guid? VitalValueDto.ObservationValueId { get; set; }
        public List<AppService.Core.Models.Patients.Results.LatestVitalsDto.VitalValueDto> VitalValues { get; set; }
    }
}
