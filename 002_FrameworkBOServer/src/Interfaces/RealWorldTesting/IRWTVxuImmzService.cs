/*
 * One void method that writes RWT metrics through the caller's ObjectContext.
 */
using Neo.Core;
using FrameworkBO.Server.RealWorldTesting;

namespace FrameworkBO.Server.Interfaces.RealWorldTesting
{
    public interface IRWTVxuImmzService
    {
        void WriteRWTMetrics(ObjectContext objContext);
    }
}
