using Neo.Core;

namespace FrameworkBO.Server.RealWorldTesting
{
    /// <summary>
    /// Business/data service for the Real-World Testing Ecr service
    /// </summary>
    public class RWTEcr : FrameworkBO.Server.Interfaces.RealWorldTesting.IRWTEcr
    {
        /// <summary>
        /// Writes a row to the EcrUsageMetric table
        /// </summary>
        /// <param name="objContext">Zone database context</param>
        public void WriteRWTMetrics(ObjectContext objContext)
        {
            // The stored procedure name is passed as a plain string, so renaming it in the
            // database breaks this call at run time, not at compile time.
            objContext.ExecuteScalar("UpdateEcrUsageMetric");
        }
    }
}
