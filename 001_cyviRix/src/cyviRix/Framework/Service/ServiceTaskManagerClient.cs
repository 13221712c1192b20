using System;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Net;

namespace cyviRix.Framework.Service
{
    /// <summary>
    /// Starts a service task in the background of the application server: from a client program through the
    /// server's IServiceTaskManager, in the server itself directly.
    /// </summary>
    public static class ServiceTaskManagerClient
    {
        /// <summary>Starts the task type (assembly-qualified name) with these contexts and parameters; it is forgotten when it ends.</summary>
        public static Guid RunAsyncTask(ClientRuntimeContext clientContext, string typeName, IContext[] contexts, object[] parameters)
        {
            if (clientContext == null || clientContext.Server == null)
            {
                return new ServiceTaskManager().StartServerAsyncTask(typeName, parameters, true, contexts);
            }
            using (var channel = new WCFClientChannel<IServiceTaskManager>(clientContext.Server.GetURI))
            {
                return channel.Call.StartServerAsyncTask(typeName, parameters, true, contexts);
            }
        }
    }
}
