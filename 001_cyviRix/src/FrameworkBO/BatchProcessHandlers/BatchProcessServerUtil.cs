/*
 * Decides whether a batch process runs on this application server or a remote one by comparing the
 * process's RunApplicationServer value with the local server URI. IsRunningOnRemoteServer checks a
 * BatchProcess already in hand. GetRemoteServerContext reloads the process from the database and
 * either builds a PRMServerContext for the remote host or returns null for local execution. If the
 * stored server turns out to be the caller's own URI, GetRemoteServerContext also resets the
 * process to local mode.
 */
using System;
using System.Linq;

using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Context;

namespace FrameworkBO.BatchProcessHandlers
{
    /// <summary>
    /// This class is a utility class used for checking the batch process server configuration to see if a batch should
    /// be run on local server or remote server.
    /// </summary>
    public class BatchProcessServerUtil
    {
        public string GetLocalServerUri()
        {
            // The URI comes from the current runtime context, so the result depends on which
            // server process is executing the call.
            cyviRix.Framework.Context.ServerRuntimeContext runtime = ServerRuntimeContext.CurrentRuntimeContext;
            return runtime.GetURI;
        }

        public bool IsRunningOnRemoteServer(BatchProcess batchProcess)
        {
            string localServerUri = GetLocalServerUri();

            // True only when a run server is set and differs from the local URI under an exact,
            // case-sensitive ordinal comparison. An empty or null RunApplicationServer means the
            // batch runs locally.
            return (!string.IsNullOrEmpty(batchProcess.RunApplicationServer) && 
                       string.CompareOrdinal(localServerUri, batchProcess.RunApplicationServer) != 0);
                                        
        }

        public PRMServerContext GetRemoteServerContext(PRMServerContext serverContext, System.Guid batchProcessUid)
        {
            Neo.Core.ObjectContext objectContext = null;

            // get data from database
            using (objectContext = serverContext.PrmDatabase.GetObjectContext("BatchProcessServerUtil.GetRemoteServerContext", true))
            {
                // LoadRules.Refresh reloads the row, so the decision uses the stored server value
                // rather than a copy already held in the context.
                BatchProcess bp = objectContext.GetObjectFromTable<BatchProcess>(batchProcessUid, Neo.Core.ObjectContext.LoadRules.Refresh);

                if (bp == null) return null;

                if (string.IsNullOrEmpty(bp.RunApplicationServer))
                    return null;

                // A process pointing at this same server is rewritten as a local run and saved,
                // and null tells the caller to run it here.
                if ( bp.RunApplicationServer == serverContext.GetURI)
                {
                    bp.RunApplicationServer = null;
                    bp.RunMode = BatchProcess.RunModes.Local;

                    objectContext.SaveChanges(true, 30);

                    return null;
                }
                // The stored value must parse as an absolute URI, or the Uri constructor throws.
                // Only its host and port are used.
                Uri remoteServerUri = new Uri(bp.RunApplicationServer);
                // The remote context reuses the caller's database server and database name, so
                // both servers work against the same PRM database.
                PRMServerContext remoteServerContext = new PRMServerContext(remoteServerUri.Host, remoteServerUri.Port, serverContext.PrmDatabase.Server, serverContext.PrmDatabase.Database, false);
                return remoteServerContext;
            }

        }
    }
}
