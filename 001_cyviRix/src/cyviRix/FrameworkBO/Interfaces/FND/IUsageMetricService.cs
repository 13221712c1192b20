using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    /// <summary>
    /// Daily usage counts by metric type and optional sub type.
    /// </summary>
    public interface IUsageMetricService
    {
        /// <summary>
        /// Increment the daily usage metric for a given metric name and type.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="metricType"></param>
        /// <param name="metricSubType">Can be null</param>
        /// <param name="incrementAmount"></param>
        /// <returns>Updated metric count (after increment)</returns>
        AppService.Frameworks.Validation.CommandResult<int> UpdateUsageMetric(ObjectContext objectContext, string metricType, string metricSubType, int incrementAmount = 1);
    }
}
