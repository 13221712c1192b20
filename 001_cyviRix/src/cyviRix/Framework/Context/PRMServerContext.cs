namespace cyviRix.Framework.Context
{
    /// <summary>
    /// An application server (host and port) and the product database it serves.
    /// </summary>
    public class PRMServerContext : ServerContext
    {
        public PRMServerContext(string server, int port, string databaseServer, string database, bool isCached) : base(server, port)
        {
            PrmDatabase = new DBContext(databaseServer, database);
            IsCached = isCached;
        }

        /// <summary>The application server this process talks to (the client's server, or this server itself).</summary>
        public static PRMServerContext Current { get; set; }

        /// <summary>The master server replication talks to; the current server where there is no replication.</summary>
        public static PRMServerContext CurrentMaster
        {
            get { return _currentMaster ?? Current; }
            set { _currentMaster = value; }
        }

        private static PRMServerContext _currentMaster;

        public DBContext PrmDatabase { get; set; }

        public bool IsCached { get; set; }

        /// <summary>The server's service address, e.g. net.tcp://host:port/.</summary>
        public string GetURI => "net.tcp://" + Server + ":" + Port + "/";

        /// <summary>Whether the server's port accepts a connection now.</summary>
        public bool IsServerConnected
        {
            get
            {
                try
                {
                    using (var client = new System.Net.Sockets.TcpClient())
                    {
                        return client.ConnectAsync(Server, Port).Wait(2000) && client.Connected;
                    }
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
        }
    }
}
