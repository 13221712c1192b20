using Neo.Core;

namespace FrameworkBO.Server.RealWorldTesting
{
    /// <summary>
    /// Business/data service for the Real-World Testing DirectMessaging service
    /// </summary>
    public class RWTDirectMessageService : FrameworkBO.Server.Interfaces.RealWorldTesting.IRWTDirectMessageService
    {
        /// <summary>
        /// Writes a row to the DirectMessageUsageMetric table
        /// </summary>
        /// <param name="objContext">Zone database context</param>
        public void WriteRWTMetrics(ObjectContext objContext)
        {
            // Runs the named stored procedure; any result it returns is discarded and the
            // procedure alone decides what the row holds.
            objContext.ExecuteScalar("UpdateDirectMessageUsageMetric");
        }
    }
}
