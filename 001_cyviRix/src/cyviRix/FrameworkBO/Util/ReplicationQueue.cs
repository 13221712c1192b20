using cyviRix.Framework.Context;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>The replication queue of a server pair: the master and cache server whose queue runs.</summary>
    public class ReplicationQueue
    {
        public ReplicationQueue(PRMServerPairContext servers)
        {
            Servers = servers;
        }

        public PRMServerPairContext Servers { get; private set; }
    }
}
