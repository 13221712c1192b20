using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.RealWorldTesting
{
    /// <summary>
    /// Interface to register CQMReport intances of Real World Testing(RWT) metrics.
    /// It Creates RelAuditUsageMetrics Object without commiting object context to DB.
    /// </summary>
    public interface IRWTCQMReportsService
    {
        /// <summary>
        /// Creates RelAuditUsageMetrics Object for CQMReport Functionalities 
        /// without committing the objectContext.
        /// </summary>
        void WriteRWTMetrics(ObjectContext objContext, string metricType, string metricSubType);

        /// <summary>
        /// Creates RelAuditUsageMetrics Object for CQMReport Functionalities 
        /// without committing the objectContext.
        /// </summary>
        void WriteRWTMetrics(ObjectContext objContext, string cmsMeasure, string metricType, string metricSubType);
    }
}
