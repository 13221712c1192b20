namespace cyviRix.Framework.Context
{
    /// <summary>
    /// The client program's runtime: the application server it talks to. Null in the server.
    /// </summary>
    public class ClientRuntimeContext : IClientRuntimeContext
    {
        public ClientRuntimeContext(PRMServerContext server)
        {
            Server = server;
        }

        public static ClientRuntimeContext CurrentRuntimeContext { get; set; }

        public PRMServerContext Server { get; set; }

        public string MobileUrl { get; set; }

        public string MobileToken { get; set; }
    }
}
