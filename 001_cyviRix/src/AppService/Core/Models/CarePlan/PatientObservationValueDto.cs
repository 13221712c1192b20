/*
 * Latest reading of one observation item: name, value as text, unit of measure and optional
 * perform date.
 */
using System;

namespace AppService.Core.Models.CarePlan
{
    public class PatientObservationValueDto
    {
        public DateTime? MostRecentPerformDate { get; set; }
        public string MostRecentValue { get; set; }
        public string Name { get; set; }
        public Guid ObservationItemUid { get; set; }
        public string UnitOfMeasure { get; set; }
    }
}
