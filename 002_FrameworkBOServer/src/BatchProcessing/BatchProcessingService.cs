/*
 * Routes batch-process operations to per-batch BatchProcessService instances held in one static
 * dictionary keyed by batch process Guid, and asks another application server over WCF when the
 * batch is not registered locally. Operations that do work get or create an entry, run on it, then
 * remove it in a finally block. Status and cancel calls only look entries up, so they see a batch
 * only while another call is working on it in this process. Every dictionary access locks the
 * dictionary itself. Remote calls carry the caller's session in message headers and name the
 * wanted operation as a string.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using FrameworkBO.Server.BatchProcessing;
using Framework.Activation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Net;
using cyviRix.Framework.Security;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;

namespace FrameworkBO.Server.BatchProcessing
{
    public class BatchProcessingService : IBatchProcessingService
    {
        public void GenerateSummary(PRMServerContext serverContext, Guid batchProcessUid, Guid userUid)
        {
            // With create set to true an entry already registered for this uid is returned, so
            // concurrent calls for the same batch share one instance and one cancellation source.
            var gen = GetBatchProcessService(batchProcessUid, true);
            try
            {
                // Wait blocks this thread until the summary task finishes, and a failure in the
                // task surfaces here wrapped in an AggregateException; the finally block runs
                // either way.
                gen.GenerateSummary(serverContext, batchProcessUid, userUid).Wait();
            }
            finally
            {
                // Removing the entry makes later status queries fall through to the remote lookup,
                // which reports Idle when no remote server is found.
                lock (runningBatchProcessServices)
                {
                    runningBatchProcessServices.Remove(batchProcessUid);
                }
            }
        }
        public void GenerateDetail(PRMServerContext serverContext, Guid batchProcessUid)
        {
            BatchProcessService gen;
            // Starts as true so that if the lookup or the task throws, the finally block still
            // unregisters the batch.
            var sameStack = true;
            try
            {
                gen = GetBatchProcessService(batchProcessUid, true);
                // The work runs on a thread-pool thread and Result blocks until it returns. When
                // it returns false, the entry is kept, so status queries and Cancel keep finding
                // the instance locally, and this method does not remove it.
                sameStack = System.Threading.Tasks.Task.Run<bool>(() => { return gen.GenerateDetail(serverContext, batchProcessUid); }).Result;
            }
            finally
            {
                if (sameStack)
                {
                    lock (runningBatchProcessServices)
                    {
                        runningBatchProcessServices.Remove(batchProcessUid);
                    }
                }
            }
        }
        public void DeleteBatchProcess(PRMServerContext serverContext, Guid batchProcessUid, Guid userUid, string workstationName)
        {
            var gen = GetBatchProcessService(batchProcessUid, true);
            try
            {
                gen.DeleteBatchProcess(serverContext, batchProcessUid, userUid, workstationName);
            }
            finally
            {
                lock (runningBatchProcessServices)
                {
                    runningBatchProcessServices.Remove(batchProcessUid);
                }
            }
        }
        public void ResetBatchProcess(PRMServerContext serverContext, Guid batchProcessUid)
        {
            var gen = GetBatchProcessService(batchProcessUid, true);
            try
            {
                gen.ResetBatchProcess(serverContext, batchProcessUid);
            }
            finally
            {
                lock (runningBatchProcessServices)
                {
                    runningBatchProcessServices.Remove(batchProcessUid);
                }
            }
        }

        /// <summary>
        /// Returns true only when the type row exists, both assembly-qualified names are non-empty,
        /// and the process handler built from ProcessAQN implements
        /// IGenerateBatchProcessDetailHandlers. ConfigurationAQN is checked for presence only.
        /// </summary>
        public bool CanCreateNew(IDBContext dbContext, Guid batchProcessTypeUid)
        {
            using (var objectContext = dbContext.GetObjectContext("BatchProcessService.CanCreateNew"))
            {
                var batchProcessTypeSource = objectContext.GetObjectFromTable<ListBatchProcessType>(batchProcessTypeUid);
                if (batchProcessTypeSource == null
                    || string.IsNullOrEmpty(batchProcessTypeSource.ProcessAQN)
                    || string.IsNullOrEmpty(batchProcessTypeSource.ConfigurationAQN))
                {
                    return false;
                }
                else
                {
                    // A handler instance is created just to test which interface it implements.
                    var TypeSource = TypeResolver.CreateInstance<IBatchProcessHandlers>(batchProcessTypeSource.ProcessAQN);
                    return TypeSource is IGenerateBatchProcessDetailHandlers ? true : false;
                }
            }
        }

        /// <summary>
        /// The local instance answers first. Otherwise the server recorded for the batch is asked.
        /// If neither answers, the result is Idle with Percent -1, meaning the batch is not running
        /// anywhere this code can reach.
        /// </summary>
        public BatchProcessService.BatchProcessServiceRunningStatus GetGenerateDetailPercent(PRMServerContext serverContext, Guid batchProcessUid)
        {
            var gen = GetBatchProcessService(batchProcessUid);
            if (gen != null)
            {
                return new BatchProcessService.BatchProcessServiceRunningStatus()
                {
                    Status = gen.RunningStatus,
                    Percent = gen.GetGenerateDetailPercent(batchProcessUid),
                    IsCancellationRequested = gen.CancellationTokenSource.IsCancellationRequested
                };
            }
            else
            {
                var returnData = GetRemoteServerValue(serverContext, "GetGenerateDetailPercent", batchProcessUid);
                if (returnData != null)
                {
                    return (BatchProcessService.BatchProcessServiceRunningStatus)returnData;
                }
            }

            return new BatchProcessService.BatchProcessServiceRunningStatus()
            {
                Status = BatchProcessService.RunningStatuses.Idle,
                Percent = -1
            };
        }
        /// <summary>
        /// A local instance is cancelled by signalling its token, which the running work must
        /// observe. Otherwise the request goes to the remote server under the method name "Cancel".
        /// </summary>
        public void Cancel(PRMServerContext serverContext, Guid batchProcessUid)
        {
            var gen = GetBatchProcessService(batchProcessUid);
            BatchProcessLogger.Current.Warn("Cancel BatchProcess batchProcessUid {0} ", batchProcessUid);

            if (gen != null)
            {
                gen.CancellationTokenSource.Cancel();
            }
            else
            {
                this.RemoteServerCancel(serverContext, batchProcessUid);
            }
        }
        public BatchProcessService.RunningStatuses GetRunningStatus(PRMServerContext serverContext, Guid batchProcessUid)
        {
            var gen = GetBatchProcessService(batchProcessUid);
            if (gen != null)
            {
                return gen.RunningStatus;
            }

            var returnData = GetRemoteServerValue(serverContext, "GetRunningStatus", batchProcessUid);
            if (returnData != null)
            {
                return (BatchProcessService.RunningStatuses)returnData;
            }

            return BatchProcessService.RunningStatuses.Idle;
        }

        /// <summary>
        /// Returns "host:port", prefixed with "Cancel Pending " once cancellation has been
        /// requested, or null when the batch runs nowhere reachable.
        /// </summary>
        public string GetRunningApplicationServer(PRMServerContext serverContext, Guid batchProcessUid)
        {
            var gen = GetBatchProcessService(batchProcessUid);

            if (gen != null)
            {
                // Inside a WCF operation the local endpoint of the incoming call gives the host
                // and port. Outside one, Server and Port from the server context are used instead.
                // For example, a call that arrived on port 8733 of host "app" yields "app:8733".
                var endpoint = OperationContext.Current == null || OperationContext.Current.Channel == null ? null : OperationContext.Current.Channel.LocalAddress.Uri;
                if (gen.CancellationTokenSource.IsCancellationRequested)
                {
                    return string.Format("Cancel Pending {0}:{1}",
                        endpoint != null ? endpoint.Host : serverContext.Server,
                        endpoint != null ? endpoint.Port : serverContext.Port);
                }
                return string.Format("{0}:{1}",
                    endpoint != null ? endpoint.Host : serverContext.Server,
                    endpoint != null ? endpoint.Port : serverContext.Port);
            }
            else
            {
                // For a batch not held locally, the server address stored on the batch row is
                // used, and it must parse as an absolute URI.
                using (var objectContext = serverContext.PrmDatabase.GetObjectContext("GetBatchProcessServiceServerContext"))
                {
                    BatchProcess batchProcessSource = objectContext.GetObjectFromTable<BatchProcess>(batchProcessUid);
                    if (batchProcessSource == null)
                    {
                        return null;
                    }

                    if (string.IsNullOrEmpty(batchProcessSource.RunApplicationServer))
                    {
                        return null;
                    }

                    // The remote status call both confirms that the server answers and supplies
                    // the cancellation flag. An unreachable server therefore gives null even when
                    // an address is stored.
                    var returnData = GetRemoteServerValue(serverContext, "GetGenerateDetailPercent", batchProcessUid);
                    if (returnData == null)
                    {
                        return null;
                    }

                    var remoteStatus = returnData as BatchProcessService.BatchProcessServiceRunningStatus;

                    // The reported host and port come from the stored address, not from the remote
                    // reply.
                    var endpoint = new Uri(batchProcessSource.RunApplicationServer);

                    if (remoteStatus.IsCancellationRequested)
                    {
                        return string.Format("Cancel Pending {0}:{1}", endpoint.Host, endpoint.Port);
                    }
                    return string.Format("{0}:{1}", endpoint.Host, endpoint.Port);
                }
            }
        }

        public BatchProcessService.BatchProcessPreviewSummaryResult PreviewGenerateSummary(PRMServerContext serverContext, Guid batchProcessTypeUid, string parametersAsXml, Guid userUid)
        {
            // A fresh Guid keys the temporary instance, so a preview never shares an entry with a
            // real batch and never shows up in their status queries.
            Guid gTemp = Guid.NewGuid();
            try
            {
                var gen = GetBatchProcessService(gTemp, true);
                return gen.PreviewGenerateSummary(serverContext, batchProcessTypeUid, parametersAsXml, userUid);
            }
            finally
            {
                lock (runningBatchProcessServices)
                {
                    runningBatchProcessServices.Remove(gTemp);
                }
            }
        }
        /// <summary>
        /// This overload always runs against the local server's URI.
        /// </summary>
        public void StageBatchProcess(PRMServerContext serverContext, Guid batchProcessUid, string stageAction, List<Guid> batchProcessDetailUids)
        {
            StageBatchProcess(serverContext.PrmDatabase, batchProcessUid, stageAction
                                            , batchProcessDetailUids
                                            , new BatchProcessServerUtil().GetLocalServerUri());
        }

        public void StageBatchProcess(IDBContext dbContext, Guid batchProcessUid, string stageAction, List<Guid> batchProcessDetailUids, string serverUri)
        {
            var sameStack = true;
            try
            {
                // An empty serverUri falls back to this machine's local server URI.
                string prmServerUri = !string.IsNullOrEmpty(serverUri) ? serverUri : new BatchProcessServerUtil().GetLocalServerUri();
                var gen = GetBatchProcessService(batchProcessUid, true);
                // Uses the same rule as GenerateDetail: a false result keeps the entry registered.
                sameStack = gen.StageByBatchProcessDetail(dbContext, batchProcessUid, stageAction, batchProcessDetailUids, prmServerUri);
            }
            finally
            {
                if (sameStack == true)
                {
                    lock (runningBatchProcessServices)
                    {
                        runningBatchProcessServices.Remove(batchProcessUid);
                    }
                }
            }
        }

        /// <summary>
        /// Static, so every BatchProcessingService instance in the process shares it. Dictionary is
        /// not thread-safe by itself, which is why every read and write locks it.
        /// </summary>
        private static Dictionary<Guid, BatchProcessService> runningBatchProcessServices = new Dictionary<Guid, BatchProcessService>();
        /// <summary>
        /// The lookup and the add happen under one lock, so two concurrent create calls for the
        /// same uid get the same instance. With create false, a missing uid returns null.
        /// </summary>
        private static BatchProcessService GetBatchProcessService(Guid batchProcessUid, bool create = false)
        {
            lock (runningBatchProcessServices)
            {
                BatchProcessService existed;
                if (runningBatchProcessServices.TryGetValue(batchProcessUid, out existed))
                {
                    return existed;
                }
                else if (!create)
                {
                    return null;
                }

                var newBatchProcessService = new BatchProcessService();
                runningBatchProcessServices.Add(batchProcessUid, newBatchProcessService);

                return newBatchProcessService;
            }
        }

        /// <summary>
        /// Returns null when no remote server context is found for the batch or when the call
        /// throws for any reason, and callers treat null as not running remotely. The request
        /// passes this type's assembly-qualified name, the server context, this machine's name, the
        /// method name and the batch uid.
        /// </summary>
        private object GetRemoteServerValue(PRMServerContext serverContext, string method, Guid batchProcessUid)
        {
            var serverContextRemote = new BatchProcessServerUtil().GetRemoteServerContext(serverContext, batchProcessUid);
            if (serverContextRemote == null)
            {
                return null;
            }

            try
            {
                // The session comes from the current caller's remote session id, and its user SID,
                // user name and full state are forwarded as headers.
                var session = SecurityManager.GetSessionState(SecurityManager.GetRemoteSessionId());
                using (var client = new WCFClientChannel<ISyncTaskManager>(serverContextRemote.GetURI))
                {
                    // The scope makes the client channel's context current, so the headers added
                    // next attach to the outgoing call. Headers added after the scope ends would
                    // not be sent.
                    using (new OperationContextScope(client.ContextChannel))
                    {
                        OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_SID", "", session["UserSID"]));
                        OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_UserName", "", session["UserName"]));
                        OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_SessionState", "", session));
                        return client.Call.StartServerSyncTaskContext(GetType().AssemblyQualifiedName, serverContext, Environment.MachineName, method, batchProcessUid);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike GetRemoteServerValue, this method has no exception handling, so a failed remote
        /// cancel reaches the caller of Cancel. When no remote server context exists, it returns
        /// without doing anything.
        /// </summary>
        private void RemoteServerCancel(PRMServerContext serverContext, Guid batchProcessUid)
        {
            var serverContextRemote = new BatchProcessServerUtil().GetRemoteServerContext(serverContext, batchProcessUid);
            if (serverContextRemote == null)
            {
                return;
            }

            var session = SecurityManager.GetSessionState(SecurityManager.GetRemoteSessionId());
            using (var client = new WCFClientChannel<ISyncTaskManager>(serverContextRemote.GetURI))
            {
                using (new OperationContextScope(client.ContextChannel))
                {
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_SID", "", session["UserSID"]));
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_UserName", "", session["UserName"]));
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_SessionState", "", session));
                    client.Call.StartServerSyncTaskContext(GetType().AssemblyQualifiedName, serverContext, Environment.MachineName, "Cancel", batchProcessUid);
                }
            }
        }
    }
}
