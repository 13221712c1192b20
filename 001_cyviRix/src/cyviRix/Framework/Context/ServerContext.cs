using cyviRix.Framework.Interfaces;

namespace cyviRix.Framework.Context
{
    /// <summary>
    /// A server by host name and port.
    /// </summary>
    public class ServerContext : IContext
    {
        public ServerContext(string server, int port)
        {
            Server = server;
            Port = port;
        }

        public string Server { get; set; }

        public int Port { get; set; }
    }
}
