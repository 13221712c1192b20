using cyviRix.Framework.Interfaces;

namespace cyviRix.Framework.Context
{
    /// <summary>
    /// The two servers replication works between: the master server and the local cache server.
    /// </summary>
    public class PRMServerPairContext : IContext
    {
        public PRMServerPairContext(PRMServerContext masterServer, PRMServerContext cacheServer)
        {
            MasterServer = masterServer;
            CacheServer = cacheServer;
        }

        public PRMServerContext MasterServer { get; set; }

        public PRMServerContext CacheServer { get; set; }

        /// <summary>The server this pair is reached through: the master.</summary>
        public PRMServerContext Server => MasterServer;

        /// <summary>Whether replication checks that both databases run the same version before it runs.</summary>
        public bool ReplicationVersionCheck { get; set; } = true;
    }
}
