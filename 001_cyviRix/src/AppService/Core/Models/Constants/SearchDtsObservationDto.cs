/*
 * Holds one observation search hit: the observation item id and name, when it was performed, its
 * abnormal flag code, two value strings, and vitals and blood-pressure flags.
 */
using System;

namespace AppService.Core.Models.Constants
{
    public class SearchDtsObservationDto
    {
        public string AbnormalFlagCode { get; set; }
        public bool IsBloodPressure { get; set; }
        public bool IsVitals { get; set; }
        public Guid ObservationItemUid { get; set; }
        public string ObservationName { get; set; }
        public DateTime PerformDate { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }
    }
}
