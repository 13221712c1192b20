using System;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// The cache machine's registration with its master before a replication step: the machine must be in the
    /// master's list of cache machines (ListCacheMachine), which gives it its replication id.
    /// </summary>
    public static class Register
    {
        public static Guid HandleLoginAndRegister(PRMServerPairContext servers)
        {
            Guid cacheMachineUid = ReplicationServiceTask.CacheMachineUid(servers, true);
            if (cacheMachineUid == Guid.Empty)
            {
                Logging.MyLogger.Warn(string.Format("Replication: {0} is not registered as a cache machine of {1}.", Environment.MachineName, servers.MasterServer.Server));
            }
            return cacheMachineUid;
        }
    }
}
