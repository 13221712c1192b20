/*
 * Each public method ends in the private Start, which picks where the call runs. With no client
 * runtime context in this process, it runs here through SyncTaskManager.Run. Otherwise it goes
 * over a WCF channel to the server's ISyncTaskManager, which loads the type again by name and does
 * the same Run. Callers get the result as an object or cast to T.
 */
using System;
using System.Threading.Tasks;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Net;
using cyviRix.Framework.NeoWrapper;
using Framework.Activation;

namespace cyviRix.Framework.Service
{
    /// <summary>
    /// Runs a server task on the application server: in a client program (ClientRuntimeContext set) through the
    /// server's ISyncTaskManager, in the server itself directly.
    /// </summary>
    public static class SyncTaskManagerClient
    {
        /// <summary>Runs the SecuredSyncTask type's Start over the server's database.</summary>
        public static object StartSyncTask(PRMServerContext server, Type type, params object[] parameters)
        {
            return Start(server, type, "Start", parameters);
        }

        /// <summary>A SecuredSyncTask whose result is a serialized data set.</summary>
        public static IPrmDataSetSerializer StartSyncTaskPDSS(PRMServerContext server, Type type, params object[] parameters)
        {
            return (IPrmDataSetSerializer)StartSyncTask(server, type, parameters);
        }

        public static T StartSyncTaskWithMethod<T>(PRMServerContext server, Type type, string method, params object[] parameters)
        {
            // A result that is not a T throws InvalidCastException here, after the task has
            // already run on the server.
            return (T)Start(server, type, method, parameters);
        }

        public static T StartSyncTaskWithMethod<T>(PRMServerContext server, string typeName, string method, params object[] parameters)
        {
            return (T)Start(server, TypeResolver.GetTypeWithPartialName(typeName, true), method, parameters);
        }

        public static Task<object> StartAsync(PRMServerContext server, Type type, string method, params object[] parameters)
        {
            // Start runs on a thread-pool thread, and its exceptions come out when the returned
            // task is awaited.
            return Task.Run(() => Start(server, type, method, parameters));
        }

        private static object Start(PRMServerContext server, Type type, string method, object[] parameters)
        {
            // The test is on this process's runtime context, not on the server argument, so a null
            // server still reaches Run, which then passes null as the method's first argument.
            if (ClientRuntimeContext.CurrentRuntimeContext == null)
            {
                return SyncTaskManager.Run(type, server, method, parameters);
            }
            using (var channel = new WCFClientChannel<ISyncTaskManager>(server.GetURI, null, true, -1))
            {
                // The type is sent as its assembly-qualified name so the server's TypeResolver can
                // load it.
                return channel.Call.StartServerSyncTaskContext(type.AssemblyQualifiedName, server, Environment.MachineName, method, parameters);
            }
        }
    }
}
