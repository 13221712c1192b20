using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.RealWorldTesting
{
    /// <summary>
    /// Interface to register the GenericUsageMetric 
    /// It creates RelAuditUsageMetrics Object without commiting the object context to DB.
    /// </summary>
    public interface IRWTGenericUsageMetricService
    {
        /// <summary>
        /// Creates RelAuditUsageMetrics object without committing the object context.
        /// </summary>
        void WriteRWTMetrics(ObjectContext objContext, string metricType, string metricSubType, int incrementFactor = 1);
    }
}
