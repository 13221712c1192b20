/*
 * A grid-shaped vitals result. Columns holds the observation times, and Rows holds one VitalRowDto
 * per observation item with one VitalObservation per cell. Each cell carries its own Column, so a
 * cell can be matched to its column through that reference and not by list index. Modifiers and
 * observation ids are optional.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Patients.Results
{
    public class ComprehensivePatientVitalsDto
    {
        public class VitalObservation
        {
            public VitalColumnDto Column { get; set; }
            public string FormattedDescription { get; set; }
            public bool IsInRange { get; set; }
            /// <summary>
            /// Both are nullable doubles. A cell may hold numbers, text in StringValue, or neither.
            /// </summary>
            public double? MetricValue1 { get; set; }
            public double? MetricValue2 { get; set; }
            public ComprehensivePatientVitalsDto.ObservationModifierDto Modifier1 { get; set; }
            public ComprehensivePatientVitalsDto.ObservationModifierDto Modifier2 { get; set; }
            public ComprehensivePatientVitalsDto.ObservationModifierDto Modifier3 { get; set; }
            public Guid? ObservationItemId { get; set; }
            public Guid? ObservationValueId { get; set; }
            public string StringValue { get; set; }
        }

        public class ObservationModifierDto
        {
            public Guid? ModifierId { get; set; }
            public string Name { get; set; }
        }

        public List<VitalColumnDto> Columns { get; set; }
        public List<VitalRowDto<VitalObservation>> Rows { get; set; }
    }
}
