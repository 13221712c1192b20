/*
 * A single void call that writes RWT metrics through the caller's ObjectContext.
 */
using Neo.Core;
using FrameworkBO.Server.RealWorldTesting;

namespace FrameworkBO.Server.Interfaces.RealWorldTesting
{
    public interface IRWTRxPrescribeService
    {
        void WriteRWTMetrics(ObjectContext objContext);
    }
}
