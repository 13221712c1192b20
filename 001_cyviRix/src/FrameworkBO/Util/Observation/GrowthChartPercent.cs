using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.Observation
{
    /// <summary>
    /// Growth-chart percentiles worked out for observation values, keyed by the value's uid,
    /// written as ordinals ("50th") next to the measurement.
    /// </summary>
    public class GrowthChartPercent
    {
        public Dictionary<Guid, decimal> Percents { get; } = new Dictionary<Guid, decimal>();

        /// <summary>
        /// The value's percentile rounded to a whole number with its ordinal suffix; empty when none was worked out.
        /// </summary>
        public string FormattedPercent(ObservationValue observationValue)
        {
            decimal percent;
            if (observationValue == null || !Percents.TryGetValue(observationValue.ObservationValueUid, out percent))
            {
                return string.Empty;
            }
            int whole = (int)Math.Round(percent, MidpointRounding.AwayFromZero);
            string suffix = (whole % 100 >= 11 && whole % 100 <= 13) ? "th" : (whole % 10 == 1 ? "st" : whole % 10 == 2 ? "nd" : whole % 10 == 3 ? "rd" : "th");
            return whole + suffix;
        }
    }
}
