using Neo.Core;

namespace FrameworkBO.Server.RealWorldTesting
{
    /// <summary>
    /// Business/data service for the Real-World Testing VxuImmz service
    /// </summary>
    public class RWTVxuImmzService : FrameworkBO.Server.Interfaces.RealWorldTesting.IRWTVxuImmzService
    {
        /// <summary>
        /// Writes a row to the VxuImmzUsageMetric table
        /// </summary>
        /// <param name="objContext">Zone database context</param>
        public void WriteRWTMetrics(ObjectContext objContext)
        {
            // The procedure name is a plain string, so a typo fails only when the metric is
            // written.
            objContext.ExecuteScalar("UpdateVxuImmzUsageMetric");
        }
    }
}
