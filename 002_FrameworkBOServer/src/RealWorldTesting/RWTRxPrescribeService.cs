using Neo.Core;

namespace FrameworkBO.Server.RealWorldTesting
{
    /// <summary>
    /// Business/data service for the Real-World Testing RxPrescribe service
    /// </summary>
    public class RWTRxPrescribeService : FrameworkBO.Server.Interfaces.RealWorldTesting.IRWTRxPrescribeService
    {
        /// <summary>
        /// Writes a row to the RxPrescribeUsageMetric table
        /// </summary>
        /// <param name="objContext">Zone database context</param>
        public void WriteRWTMetrics(ObjectContext objContext)
        {
            // The procedure name must match the database object exactly; the scalar result is
            // discarded.
            objContext.ExecuteScalar("UpdateRxPrescribeUsageMetric");
        }
    }
}
