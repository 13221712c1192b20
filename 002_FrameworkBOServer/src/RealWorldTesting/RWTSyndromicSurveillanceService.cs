using Neo.Core;

namespace FrameworkBO.Server.RealWorldTesting
{
    /// <summary>
    /// Business/data service for the Real-World Testing SyndromicSurveillance service
    /// </summary>
    public class RWTSyndromicSurveillanceService : FrameworkBO.Server.Interfaces.RealWorldTesting.IRWTSyndromicSurveillanceService
    {
        /// <summary>
        /// Writes a row to the SyndromicSurveillanceUsageMetric table
        /// </summary>
        /// <param name="objContext">Zone database context</param>
        public void WriteRWTMetrics(ObjectContext objContext)
        {
            // Runs the named stored procedure; nothing is validated here, so a missing procedure
            // surfaces as a database error.
            objContext.ExecuteScalar("UpdateSyndromicSurveillanceUsageMetric");
        }
    }
}
