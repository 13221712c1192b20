using System.Net;

namespace Framework.Net
{
    /// <summary>The web proxy outgoing requests use.</summary>
    public static class PRMWebProxy
    {
        /// <summary>The proxy the configuration file sets (system.net defaultProxy), or the system's.</summary>
        public static IWebProxy GetConfigWebProxy()
        {
            return WebRequest.DefaultWebProxy;
        }
    }
}
