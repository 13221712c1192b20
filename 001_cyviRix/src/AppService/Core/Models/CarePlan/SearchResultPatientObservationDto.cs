/*
 * A patient's readings of one observation item: most recent value and date, an associated value
 * and date, and unit of measure.
 */
using System;

namespace AppService.Core.Models.CarePlan
{
    public class SearchResultPatientObservationDto
    {
        public DateTime? AssociatedPerformDate { get; set; }
        public string AssociatedValue { get; set; }
        public DateTime? MostRecentPerformDate { get; set; }
        public string MostRecentValue { get; set; }
        public Guid ObservationItemUid { get; set; }
        public string UnitOfMeasure { get; set; }
    }
}
