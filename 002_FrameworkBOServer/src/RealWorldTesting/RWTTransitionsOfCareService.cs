using Neo.Core;

namespace FrameworkBO.Server.RealWorldTesting
{
    /// <summary>
    /// Business/data service for the Real-World Testing Transitions Of Care for Clinical Messaging service
    /// </summary>
    public class RWTTransitionsOfCareService : FrameworkBO.Server.Interfaces.RealWorldTesting.IRWTTransitionsOfCareService
    {
        /// <summary>
        /// Writes a row to the TransitionsOfCareUsageMetric table
        /// </summary>
        /// <param name="objContext">Zone database context</param>
        public void WriteRWTMetrics(ObjectContext objContext)
        {
            // Runs the named stored procedure; any result it returns is ignored, so only its side
            // effect on the metric table matters.
            objContext.ExecuteScalar("UpdateTransitionsOfCareUsageMetric");
        }
    }
}
