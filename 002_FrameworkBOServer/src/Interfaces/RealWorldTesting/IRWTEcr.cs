/*
 * One void method that writes RWT metrics using the caller's ObjectContext.
 */
using Neo.Core;
using FrameworkBO.Server.RealWorldTesting;

namespace FrameworkBO.Server.Interfaces.RealWorldTesting
{
    public interface IRWTEcr
    {
        void WriteRWTMetrics(ObjectContext objContext);
    }
}
