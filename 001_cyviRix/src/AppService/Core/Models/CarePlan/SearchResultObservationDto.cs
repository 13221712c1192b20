/*
 * Observation search hit: item and control type Guids, unit of measure and a blood pressure flag.
 */
using System;

namespace AppService.Core.Models.CarePlan
{
    public class SearchResultObservationDto
    {
        public Guid ControlTypeUid { get; set; }
        public bool IsBloodpressure { get; set; }
        public string UnitOfMeasure { get; set; }
        public Guid ObservationItemUid { get; set; }
    }
}
