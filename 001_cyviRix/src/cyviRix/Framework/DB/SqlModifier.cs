using System;
using System.Diagnostics;
using cyviRix.Framework.Context;

namespace cyviRix.Framework.DB
{
    /// <summary>
    /// Readies SqlLib for the running server (DefaultServerSetup.Initialize, once at start, before any database access).
    /// </summary>
    public static class SqlModifier
    {
        /// <summary>
        /// SqlLib names each connection after the runtime context's service, so the context must be set first; a server
        /// started without a service name gets its process name.
        /// </summary>
        public static void Init()
        {
            ServerRuntimeContext context = SqlLib.ServerRuntimeContext;
            if (context == null)
            {
                throw new InvalidOperationException("SqlLib.ServerRuntimeContext must be set before SqlModifier.Init.");
            }
            if (string.IsNullOrEmpty(context.ServiceName))
            {
                context.ServiceName = Process.GetCurrentProcess().ProcessName;
            }
        }
    }
}
