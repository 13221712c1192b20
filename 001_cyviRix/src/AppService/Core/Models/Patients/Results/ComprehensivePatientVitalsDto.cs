using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Patients.Results
{
    public class ComprehensivePatientVitalsDto
    {
        public class VitalObservation
        {
        }

        public class ObservationModifierDto
        {
        }

        public List<VitalColumnDto> Columns { get; set; }
        public Guid? ObservationModifierDto.ModifierId { get; set; }
        public object Rows { get; set; }
        public Guid? VitalObservation.ObservationValueId { get; set; }
    }
}
