/*
 * One void method that writes RWT metrics through the ObjectContext it is given.
 */
using Neo.Core;
using FrameworkBO.Server.RealWorldTesting;

namespace FrameworkBO.Server.Interfaces.RealWorldTesting
{
    public interface IRWTSyndromicSurveillanceService
    {
        void WriteRWTMetrics(ObjectContext objContext);
    }
}
