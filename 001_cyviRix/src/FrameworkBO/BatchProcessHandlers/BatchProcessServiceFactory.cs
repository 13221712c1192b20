/*
 * Coordinates batch process work on this application server and forwards queries about batch
 * processes that run on another server. A static registry maps each batch process id to the
 * BatchProcessService doing its work here. The work entry points register a service, delegate to
 * it and drop the entry in a finally block. Status, percent, cancel and server-name queries look
 * in that registry first; when the id is absent, they call the server recorded for the batch
 * process over WCF, passing the caller's session identity in SOAP headers. The static Async
 * methods start these same public methods on a client's server through SyncTaskManagerClient,
 * naming each one by a string.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using ApplicationServer.Interfaces;
using Framework.Activation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Net;
using cyviRix.Framework.Security;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using cyviRix.FrameworkBO.Interfaces;

namespace FrameworkBO.BatchProcessHandlers
{
    /// <summary>
    /// Instances hold no state of their own; all shared state lives in the static registry, so any
    /// instance sees the services started by any other instance.
    /// </summary>
    public class BatchProcessServiceFactory
    {
        /// <summary>
        /// The registry is shared by every instance and thread, and every read and write here takes
        /// a lock on the dictionary itself, so new code must lock the same object. A lookup with
        /// create false only finds work whose entry a method here has not yet removed.
        /// </summary>
        private static System.Collections.Generic.Dictionary<Guid, BatchProcessService> runningBatchProcessServices = new System.Collections.Generic.Dictionary<Guid, BatchProcessService>();

        /// <summary>
        /// Returns the registered service for the id, or null when none is registered and create is
        /// false. With create true, a missing entry gets a new BatchProcessService. The check and
        /// the Add happen under one lock, so two callers racing on the same id share one service
        /// and neither Add hits a duplicate key.
        /// </summary>
        private static BatchProcessService GetBatchProcessService(Guid batchProcessUid, bool create = false)
        {
            lock (runningBatchProcessServices)
            {
                if (runningBatchProcessServices.TryGetValue(batchProcessUid, out var service))
                {
                    return service;
                }

                if (!create)
                {
                    return null;
                }

                service = new BatchProcessService();
                // This thread already holds this lock, and C# locks are reentrant, so this inner
                // lock does not block.
                lock (runningBatchProcessServices)
                {
                    runningBatchProcessServices.Add(batchProcessUid, service);
                }

                return service;
            }
        }

        /// <summary>
        /// Calls StartServerSyncTaskContext on the server that BatchProcessServerUtil reports for
        /// this batch process and returns its result. It returns null when no remote server context
        /// is found or when the call throws. Callers treat null as no answer and fall back to a
        /// default, so remote failures never reach them.
        /// </summary>
        private object GetRemoteServerValue(PRMServerContext serverContext, string method, Guid batchProcessUid)
        {
            var prm = new BatchProcessServerUtil().GetRemoteServerContext(serverContext, batchProcessUid);
            if (prm == null)
            {
                return null;
            }
            try
            {
                // The session of the current remote caller supplies the user SID, user name and
                // full session state that are forwarded to the other server.
                var sessionState = SecurityManager.GetSessionState(SecurityManager.GetRemoteSessionId());
                using (var channel = new WCFClientChannel<ISyncTaskManager>(prm.GetURI))
                {
                    // The scope makes OperationContext.Current refer to this channel, so the
                    // headers added below travel with the call made inside it.
                    using (new OperationContextScope(channel.ContextChannel))
                    {
                        // Add a SOAP header to an outgoing request.
                        OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_SID", "", sessionState["UserSID"]));
                        OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_UserName", "", sessionState["UserName"]));
                        OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_SessionState", "", sessionState));
                        // The remote side receives this type's assembly-qualified name, the local
                        // machine name, the method name, and the id as the only argument.
                        var result = channel.Call.StartServerSyncTaskContext(GetType().AssemblyQualifiedName, serverContext, Environment.MachineName, method, new object[] { batchProcessUid });
                        return result;
                    }
                }

            }
            catch (Exception)
            {
                // Any failure, including an unreachable server, is reported as null.
                return null;
            }

        }

        /// <summary>
        /// Sends the method name "Cancel" to the server recorded for the batch process, with the
        /// same headers as GetRemoteServerValue, and does nothing when no remote context is found.
        /// It has no catch, so a failed remote call throws to the caller of Cancel.
        /// </summary>
        private void RemoteServerCancel(PRMServerContext serverContext, Guid batchProcessUid)
        {
            var prm = new BatchProcessServerUtil().GetRemoteServerContext(serverContext, batchProcessUid);
            if (prm == null)
            {
                return;
            }

            var sessionState = SecurityManager.GetSessionState(SecurityManager.GetRemoteSessionId());

            using (var channel = new WCFClientChannel<ISyncTaskManager>(prm.GetURI))
            {
                using (new OperationContextScope(channel.ContextChannel))
                {
                    // Add a SOAP header to an outgoing request.
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_SID", "", sessionState["UserSID"]));
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_UserName", "", sessionState["UserName"]));
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_SessionState", "", sessionState));
                    channel.Call.StartServerSyncTaskContext(GetType().AssemblyQualifiedName, serverContext, Environment.MachineName, "Cancel", new object[] { batchProcessUid });
                    return;
                }
            }

        }

        /// <summary>
        /// Creates or reuses the registered service and runs the summary on it. The finally block
        /// removes the entry whether the work succeeds or throws.
        /// </summary>
        public void GenerateSummary(PRMServerContext serverContext, Guid batchProcessUid, Guid userUid)
        {
            try
            {
                var batchService = GetBatchProcessService(batchProcessUid, true);
                batchService.GenerateSummary(serverContext, batchProcessUid, userUid);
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
        /// The entry is removed only when the service's GenerateDetail returns true or throws; the
        /// flag starts true so that an exception still clears the entry. When the service returns
        /// false, the entry stays registered, so later status, percent and cancel calls on this
        /// server keep finding it locally.
        /// </summary>
        public void GenerateDetail(PRMServerContext serverContext, Guid batchProcessUid)
        {
            bool inProgress = true;
            try
            {
                var batchService = GetBatchProcessService(batchProcessUid, true);
                inProgress = batchService.GenerateDetail(serverContext, batchProcessUid);

            }
            finally
            {
                if (inProgress)
                {
                    lock (runningBatchProcessServices)
                    {
                        runningBatchProcessServices.Remove(batchProcessUid);
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as GenerateSummary: register, run, then always remove the
        /// entry.
        /// </summary>
        public void DeleteBatchProcess(PRMServerContext serverContext, Guid batchProcessUid)
        {
            try
            {
                var batchService = GetBatchProcessService(batchProcessUid, true);
                batchService.DeleteBatchProcess(serverContext, batchProcessUid);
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
        /// Follows the same pattern: register, run, then always remove the entry.
        /// </summary>
        public void ResetBatchProcess(PRMServerContext serverContext, Guid batchProcessUid)
        {
            try
            {
                var batchService = GetBatchProcessService(batchProcessUid, true);
                batchService.ResetBatchProcess(serverContext, batchProcessUid);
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
        /// Returns true only when the batch process type row exists, has both a ProcessAQN and a
        /// ConfigurationAQN, and the handler created from ProcessAQN implements
        /// IGenerateBatchProcessDetailHandlers. A missing row or either empty name gives false
        /// without creating a handler.
        /// </summary>
        public bool CanCreateNew(IDBContext dbContext, Guid batchProcessTypeUid)
        {
            using (var objectContext = dbContext.GetObjectContext("BatchProcessService.CanCreateNew"))
            {
                var batchProcessType = objectContext.GetObjectFromTable<ListBatchProcessType>(batchProcessTypeUid, ObjectContext.LoadRules.All);
                if ((batchProcessType == null) ||
                    String.IsNullOrEmpty(batchProcessType.ProcessAQN) ||
                    String.IsNullOrEmpty(batchProcessType.ConfigurationAQN))
                {
                    return false;
                }

                // The handler instance is created only to test which interface it implements.
                var handler = TypeResolver.CreateInstance<IBatchProcessHandlers>(batchProcessType.ProcessAQN);
                var detailGenerator = handler as IGenerateBatchProcessDetailHandlers;
                return detailGenerator != null;
            }
        }

        /// <summary>
        /// Prefers the local service's live status, percent and cancellation flag. Otherwise it
        /// asks the recorded remote server, and when that gives nothing it returns status None with
        /// Percent -1 to mean that no data was available.
        /// </summary>
        public BatchProcessService.BatchProcessServiceRunningStatus GetGenerateDetailPercent(PRMServerContext serverContext, Guid batchProcessUid)
        {
            var batchService = GetBatchProcessService(batchProcessUid, false);
            if (batchService != null)
            {
                return new BatchProcessService.BatchProcessServiceRunningStatus
                {
                    Status = batchService.RunningStatus,
                    Percent = batchService.GetGenerateDetailPercent(batchProcessUid),
                    IsCancellationRequested = batchService.CancellationTokenSource.IsCancellationRequested
                };
            }
            var result = GetRemoteServerValue(serverContext, "GetGenerateDetailPercent", batchProcessUid);
            if (result != null)
            {
                return (BatchProcessService.BatchProcessServiceRunningStatus)result;

            }
            return new BatchProcessService.BatchProcessServiceRunningStatus
            {
                Status = BatchProcessService.RunningStatuses.None,
                Percent = -1
            };
        }

        /// <summary>
        /// Logs a warning on every call. If the id is registered here, it signals the local
        /// service's token source; otherwise the cancel goes to the remote server. Cancelling only
        /// sets the token, and the running work decides when to stop.
        /// </summary>
        public void Cancel(PRMServerContext serverContext, Guid batchProcessUid)
        {
            var batchService = GetBatchProcessService(batchProcessUid, false);
            cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging.BatchProcessLogger.Current.Warn("Cancel BatchProcess batchProcessUid {0} ", batchProcessUid);

            if (batchService != null)
            {
                batchService.CancellationTokenSource.Cancel();
                return;
            }
            RemoteServerCancel(serverContext, batchProcessUid);
        }

        /// <summary>
        /// Checks local status first, then the remote server's answer cast to RunningStatuses, and
        /// otherwise returns None.
        /// </summary>
        public BatchProcessService.RunningStatuses GetRunningStatus(PRMServerContext serverContext, Guid batchProcessUid)
        {
            var batchService = GetBatchProcessService(batchProcessUid, false);
            if (batchService != null)
            {
                return batchService.RunningStatus;
            }
            var result = GetRemoteServerValue(serverContext, "GetRunningStatus", batchProcessUid);
            if (result != null)
            {
                return (BatchProcessService.RunningStatuses)result;
            }
            return BatchProcessService.RunningStatuses.None;
        }

        /// <summary>
        /// Returns "host:port" of the server running the batch process, prefixed with "Cancel
        /// Pending " when cancellation was requested. It returns null when no running server can be
        /// found. Example: a local service, reached by a call received at apphost:9000, with
        /// cancellation requested gives "Cancel Pending apphost:9000".
        /// </summary>
        public string GetRunningApplicationServer(PRMServerContext serverContext, System.Guid batchProcessUid)
        {
            var batchService = GetBatchProcessService(batchProcessUid, false);
            if (batchService != null)
            {
                // Outside a WCF operation there is no incoming channel, so the host and port come
                // from serverContext instead.
                var uri = OperationContext.Current == null || OperationContext.Current.Channel == null ? null : OperationContext.Current.Channel.LocalAddress.Uri;

                if (batchService.CancellationTokenSource.IsCancellationRequested)
                {
                    return String.Format("Cancel Pending {0}:{1}", uri != null ? uri.Host : serverContext.Server, uri != null ? uri.Port : serverContext.Port);
                }
                else
                {
                    return String.Format("{0}:{1}", uri != null ? uri.Host : serverContext.Server, uri != null ? uri.Port : serverContext.Port);
                }
            }
            // When the process is not running here, the BatchProcess row must exist and name its
            // RunApplicationServer; otherwise the result is null.
            using (var objectContext = serverContext.PrmDatabase.GetObjectContext("GetBatchProcessServiceServerContext"))
            {
                var blockObject = objectContext.GetObjectFromTable<BatchProcess>(batchProcessUid, ObjectContext.LoadRules.All);
                if (blockObject == null)
                {
                    return null;
                }
                if (String.IsNullOrEmpty(blockObject.RunApplicationServer))
                {
                    return null;
                }
                // The remote percent query is used only for its IsCancellationRequested flag; a
                // null answer from the recorded server is reported as null.
                var result = GetRemoteServerValue(serverContext, "GetGenerateDetailPercent", batchProcessUid);
                if (result == null)
                {
                    return null;
                }
                var resultValue = (result as BatchProcessService.BatchProcessServiceRunningStatus);
                // The stored RunApplicationServer must be an absolute URI string, because host and
                // port are taken from it and not from the remote reply.
                var runningServer = new Uri(blockObject.RunApplicationServer);
                if (resultValue.IsCancellationRequested)
                {
                    return String.Format("Cancel Pending {0}:{1}", runningServer.Host, runningServer.Port);
                }
                else
                {
                    return String.Format("{0}:{1}", runningServer.Host, runningServer.Port);
                }
            }
        }

        /// <summary>
        /// Runs the preview under a fresh random id, so the temporary service never shares a
        /// registry entry with a real batch process; the finally block removes it.
        /// </summary>
        public BatchProcessService.BatchProcessPreviewSummaryResult PreviewGenerateSummary(PRMServerContext serverContext, Guid batchProcessTypeUid, string parametersAsXml, Guid userUid)
        {
            Guid batchProcessUid = Guid.NewGuid();
            try
            {
                var batchService = GetBatchProcessService(batchProcessUid, true);
                return batchService.PreviewGenerateSummary(serverContext, batchProcessTypeUid, parametersAsXml, userUid);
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
        /// Stages against the server context's database, using this server's own URI.
        /// </summary>
        public void StageBatchProcess(PRMServerContext serverContext, Guid batchProcessUid, string stageAction, System.Collections.Generic.List<Guid> batchProcessDetailUids)
        {
            StageBatchProcess(serverContext.PrmDatabase, batchProcessUid, stageAction, batchProcessDetailUids, new BatchProcessServerUtil().GetLocalServerUri());
        }

        /// <summary>
        /// A null or empty serverUri falls back to the local server URI. As in GenerateDetail, the
        /// entry is removed only when the service returns true or throws.
        /// </summary>
        public void StageBatchProcess(IDBContext dbContext, Guid batchProcessUid, string stageAction, System.Collections.Generic.List<Guid> batchProcessDetailUids, string serverUri)
        {
            bool inProgress = true;
            try
            {
                var serverUriValue = !String.IsNullOrEmpty(serverUri) ? serverUri : new BatchProcessServerUtil().GetLocalServerUri();
                var batchService = GetBatchProcessService(batchProcessUid, true);
                inProgress = batchService.StageBatchProcess(dbContext, batchProcessUid, stageAction, batchProcessDetailUids, serverUriValue);
            }
            finally
            {
                if (inProgress)
                {
                    lock (runningBatchProcessServices)
                    {
                        runningBatchProcessServices.Remove(batchProcessUid);
                    }
                }
            }
        }

        /// <summary>
        /// Combines this application server's host and port, read from the "RuntimeContext"
        /// AppDomain data slot, with the database server and database of the given object context.
        /// </summary>
        public PRMServerContext CreatePrmServerContext(ObjectContext objectContext, bool isCached = false)
        {
            var context = (ServerRuntimeContext)AppDomain.CurrentDomain.GetData("RuntimeContext");
            return new PRMServerContext(context.Server, context.Port, objectContext.DbDataStore.DatabaseServer, objectContext.DbDataStore.Database, isCached);
        }

        /// <summary>
        /// Each static Async wrapper starts the public method of the same name on the client's
        /// server through SyncTaskManagerClient. It passes only the arguments that follow that
        /// method's leading context parameter. The method name is a string literal, so renaming a
        /// method here also means changing the matching literal.
        /// </summary>
        public static async Task GenerateSummaryAsync(ClientRuntimeContext crc, Guid batchProcessUid, Guid userUid)
        {
            await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "GenerateSummary", new object[] { batchProcessUid, userUid });
        }

        public static async Task GenerateDetailAsync(ClientRuntimeContext crc, Guid batchProcessUid)
        {
            await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "GenerateDetail", new object[] { batchProcessUid });
        }

        public static async Task<object> CanCreateNewAsync(ClientRuntimeContext crc, Guid batchProcessTypeUid)
        {
            var result = await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "CanCreateNew", new object[] { batchProcessTypeUid });
            return result;
        }

        public static async Task< object> GetGenerateDetailPercentAsync(ClientRuntimeContext crc, Guid batchProcessUid)
        {
            var result = await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "GetGenerateDetailPercent", new object[] { batchProcessUid });
            return result;
        }

        public static async Task CancelAsync(ClientRuntimeContext crc, Guid batchProcessUid)
        {
            await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "Cancel", new object[] { batchProcessUid });
        }

        public static async Task<object> GetRunningStatusAsync(ClientRuntimeContext crc, Guid batchProcessUid)
        {
            var result = await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "GetRunningStatus", new object[] { batchProcessUid });
            return result;
        }

        public static async Task<object> GetRunningApplicationServerAsync(ClientRuntimeContext crc, Guid batchProcessUid)
        {
            var result = await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "GetRunningApplicationServer", new object[] { batchProcessUid });
            return result;
        }

        public static async Task DeleteBatchProcessAsync(ClientRuntimeContext crc, Guid batchProcessUid)
        {
            await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "DeleteBatchProcess", new object[] { batchProcessUid });
        }

        public static async Task ResetBatchProcessAsync(ClientRuntimeContext crc, Guid batchProcessUid)
        {
            await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "ResetBatchProcess", new object[] { batchProcessUid });
        }

        public static async Task<object> PreviewGenerateSummaryAsync(ClientRuntimeContext crc, Guid batchProcessTypeUid, string parametersAsXml, Guid userUid)
        {
            var result = await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "PreviewGenerateSummary", new object[] { batchProcessTypeUid, parametersAsXml, userUid });
            return result;
        }

        /// <summary>
        /// This names StageBatchProcess, which has two overloads here. The arguments sent are the
        /// id, the stage action and the detail id list, with no database context or server URI.
        /// </summary>
        public static async Task<object> StartStagingAsync(ClientRuntimeContext crc, Guid batchProcessUid, string stageAction, System.Collections.Generic.List<Guid> batchProcessDetailUids)
        {
            var result = await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "StageBatchProcess", new object[] { batchProcessUid, stageAction, batchProcessDetailUids });
            return result;
        }
    }
}
