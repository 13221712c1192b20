/*
 * A single void call that writes RWT metrics through the ObjectContext the caller passes in.
 */
using Neo.Core;
using FrameworkBO.Server.RealWorldTesting;

namespace FrameworkBO.Server.Interfaces.RealWorldTesting
{
    public interface IRWTDirectMessageService
    {
        void WriteRWTMetrics(ObjectContext objContext);
    }
}
