/*
 * Keeps a static registry, keyed by batch process uid, of the BatchProcessService instances
 * running in this process. Server-side entry points create or reuse a service, hand it the work,
 * then unregister it. Status queries and Cancel look only in that registry. When the uid is not
 * there, they forward the same method to the remote server context that BatchProcessServerUtil
 * resolves, sending the caller's session data as WCF headers. Each static Async method asks
 * SyncTaskManagerClient to run the instance method with the given name on crc.Server. The file
 * also holds StatementNotificationSenderService, which sends a "statement available" notification
 * to a statement's account responsible party.
 */
using System;
using System.Collections.Generic;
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
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using cyviRix.FrameworkBO.Interfaces;

namespace cyviRix.FrameworkBO.BatchProcessHandlers {
    /// <summary>
    /// Instances hold no fields of their own and share only the static registry, so a new instance
    /// can be created for each call, as PatientMarketingCommandController does.
    /// </summary>
    public class BatchProcessServiceFactory {
       
        /// <summary>
        /// Holds at most one service per batch process uid. Every read and write locks this
        /// dictionary, because entry points can run at the same time on different threads. Entries
        /// are removed only in the finally blocks of the entry points below.
        /// </summary>
        private static Dictionary<Guid, BatchProcessService> runningBatchProcessServices = new Dictionary<Guid, BatchProcessService>();
        
        /// <summary>
        /// With create false, returns null when the uid is not registered, so the caller can fall
        /// back to the remote server. With create true, registers a new service. The lookup and the
        /// insert happen under one lock, so two callers with the same uid get the same instance and
        /// Add never sees a duplicate key.
        /// </summary>
        private static BatchProcessService GetBatchProcessService(Guid batchProcessUid, bool create = false) {
            lock (runningBatchProcessServices) {
                BatchProcessService batchProcessService;
                if (runningBatchProcessServices.TryGetValue(batchProcessUid, out batchProcessService)) return batchProcessService;
                if (!create) return null;
                batchProcessService = new BatchProcessService();
                lock (runningBatchProcessServices) {
                    runningBatchProcessServices.Add(batchProcessUid, batchProcessService);
                }
                return batchProcessService;
            }
        }

        /// <summary>
        /// Asks the server context running the batch process to execute this factory's method named
        /// by method, with the uid as its only argument, and returns the result. Returns null when
        /// no remote context is found or when any exception occurs during the call, so callers read
        /// null as "no information".
        /// </summary>
        private object GetRemoteServerValue(PRMServerContext serverContext, string method, Guid batchProcessUid) {
            PRMServerContext remoteServerContext = new BatchProcessServerUtil().GetRemoteServerContext(serverContext, batchProcessUid);
            if (remoteServerContext == null) return null;
            try {
                // The session state of the current remote session supplies the user SID, the user
                // name and the whole state, which go as custom headers so the remote server acts
                // for the same user.
                var sessionData = SecurityManager.GetSessionState(SecurityManager.GetRemoteSessionId());
                using (WCFClientChannel<ISyncTaskManager> syncTaskManagerChannel = new WCFClientChannel<ISyncTaskManager>(remoteServerContext.GetURI, null, true, -1)) {
                    // Headers added to OperationContext.Current reach the outgoing call only while
                    // this scope is active, so the call must stay inside it.
                    using (new OperationContextScope(syncTaskManagerChannel.ContextChannel)) {
                        OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_SID", "", sessionData["UserSID"]));
                        OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_UserName", "", sessionData["UserName"]));
                        OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_SessionState", "", sessionData));
                        // The remote sync task manager uses this type's assembly-qualified name
                        // and the method name to pick the method to run; this server context and
                        // the machine name are sent along with them.
                        return syncTaskManagerChannel.Call.StartServerSyncTaskContext(GetType().AssemblyQualifiedName, serverContext, Environment.MachineName, method, new object[] { batchProcessUid });
                    }
                }
            } catch (Exception) {
                // Something went wrong contacting the remote server context.
                // No choice but to return null.
                return null;
            }
        }
        
        /// <summary>
        /// Makes the same remote call as GetRemoteServerValue, with the method fixed to Cancel. The
        /// result is discarded and exceptions are not caught, so a failed remote cancel reaches the
        /// caller of Cancel.
        /// </summary>
        private void RemoteServerCancel(PRMServerContext serverContext, Guid batchProcessUid) {
            PRMServerContext remoteServerContext = new BatchProcessServerUtil().GetRemoteServerContext(serverContext, batchProcessUid);
            if (remoteServerContext == null) return;
            var sessionData = SecurityManager.GetSessionState(SecurityManager.GetRemoteSessionId());
            using (WCFClientChannel<ISyncTaskManager> syncTaskManagerChannel = new WCFClientChannel<ISyncTaskManager>(remoteServerContext.GetURI, null, true, -1)) {
                using (new OperationContextScope(syncTaskManagerChannel.ContextChannel)) {
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_SID", "", sessionData["UserSID"]));
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_UserName", "", sessionData["UserName"]));
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("PRM_SessionState", "", sessionData));
                    syncTaskManagerChannel.Call.StartServerSyncTaskContext(GetType().AssemblyQualifiedName, serverContext, Environment.MachineName, "Cancel", new object[] { batchProcessUid });
                    return;
                }
            }
        }


        /// <summary>
        /// Runs summary generation on the service registered for the uid. The finally block
        /// unregisters the uid whether generation succeeds or throws, so status queries no longer
        /// find it locally afterwards.
        /// </summary>
        public void GenerateSummary(PRMServerContext serverContext, Guid batchProcessUid, Guid userUid) {
            try {
                BatchProcessService batchProcessService = GetBatchProcessService(batchProcessUid, true);
                batchProcessService.GenerateSummary(serverContext, batchProcessUid, userUid);
            } catch (Exception) {
                throw;
            } finally {
                lock (runningBatchProcessServices) {
                    runningBatchProcessServices.Remove(batchProcessUid);
                }
            }
        }

        /// <summary>
        /// The service's return value decides whether the entry is removed. False keeps the service
        /// registered, so progress, status and Cancel calls can still find it locally after this
        /// method returns. If GenerateDetail throws, remove is still true and the entry is dropped.
        /// </summary>
        public void GenerateDetail(PRMServerContext serverContext, Guid batchProcessUid) {
            bool remove = true;
            try {
                BatchProcessService batchProcessService = GetBatchProcessService(batchProcessUid, true);
                remove = batchProcessService.GenerateDetail(serverContext, batchProcessUid);
            } catch (Exception) {
                throw;
            } finally {
                if (remove) {
                    lock (runningBatchProcessServices) {
                        runningBatchProcessServices.Remove(batchProcessUid);
                    }
                }
            }
            return;
        }

        /// <summary>
        /// The method name string must match the instance method exactly, because it is resolved by
        /// name. The argument array follows the order of the parameters after serverContext.
        /// </summary>
        public static async Task GenerateSummaryAsync(IClientRuntimeContext crc, Guid batchProcessUid, Guid userUid) {
            await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "GenerateSummary", new object[] { batchProcessUid, userUid });
        }

        public static async Task GenerateDetailAsync(IClientRuntimeContext crc, Guid batchProcessUid) {
            await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "GenerateDetail", new object[] { batchProcessUid });
        }

        /// <summary>
        /// Follows the summary pattern: register, delegate, then always unregister.
        /// </summary>
        public void DeleteBatchProcess(PRMServerContext serverContext, Guid batchProcessUid, Guid userUid, string workstationName) {
            try {
                BatchProcessService batchProcessService = GetBatchProcessService(batchProcessUid, true);
                batchProcessService.DeleteBatchProcess(serverContext, batchProcessUid, userUid, workstationName);
            } catch (Exception) {
                throw;
            } finally {
                lock (runningBatchProcessServices) {
                    runningBatchProcessServices.Remove(batchProcessUid);
                }
            }
            return;
        }

        public void ResetBatchProcess(PRMServerContext serverContext, Guid batchProcessUid) {
            try {
                BatchProcessService batchProcessService = GetBatchProcessService(batchProcessUid, true);
                batchProcessService.ResetBatchProcess(serverContext, batchProcessUid);
            } catch (Exception) {
                throw;
            } finally {
                lock (runningBatchProcessServices) {
                    runningBatchProcessServices.Remove(batchProcessUid);
                }
            }
            return;
        }

        /// <summary>
        /// Returns true only when the type row exists, names both a process type and a
        /// configuration type, and the process type created through TypeResolver also implements
        /// IGenerateBatchProcessDetailHandlers. A missing row or an empty type name gives false.
        /// </summary>
        public bool CanCreateNew(IDBContext dbContext, Guid batchProcessTypeUid) {
            using (ObjectContext objectContext = dbContext.GetObjectContext("BatchProcessService.CanCreateNew", true)) {
                ListBatchProcessType listBatchProcessType = objectContext.GetObjectFromTable<ListBatchProcessType>(batchProcessTypeUid, ObjectContext.LoadRules.Cached);
                if (listBatchProcessType == null || string.IsNullOrEmpty(listBatchProcessType.ProcessAQN) || string.IsNullOrEmpty(listBatchProcessType.ConfigurationAQN))
                    return false; // Invalid configuration.
                IBatchProcessHandlers batchProcessHandlers = TypeResolver.CreateInstance<IBatchProcessHandlers>(listBatchProcessType.ProcessAQN);
                IGenerateBatchProcessDetailHandlers iGenerateBatchProcessDetailHandlers = batchProcessHandlers as IGenerateBatchProcessDetailHandlers;
                return iGenerateBatchProcessDetailHandlers != null;
            }
        }

        public static async Task<object> CanCreateNewAsync(IClientRuntimeContext crc, Guid batchProcessTypeUid) {
            object returnValue = await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "CanCreateNew", new object[] { batchProcessTypeUid });
            return returnValue;
        }

        /// <summary>
        /// A locally registered service reports its status, percent and cancellation flag.
        /// Otherwise the same method runs on the remote server context. If that returns nothing,
        /// the result is status None with Percent -1, meaning unknown.
        /// </summary>
        public BatchProcessService.BatchProcessServiceRunningStatus GetGenerateDetailPercent(PRMServerContext serverContext, Guid batchProcessUid) {
            BatchProcessService batchProcessService = GetBatchProcessService(batchProcessUid, false);
            if (batchProcessService != null) {
                return new BatchProcessService.BatchProcessServiceRunningStatus() {
                    Status = batchProcessService.RunningStatus,
                    Percent = batchProcessService.GetGenerateDetailPercent(batchProcessUid),
                    IsCancellationRequested = batchProcessService.CancellationTokenSource.IsCancellationRequested
                };
            } else {
                object remoteValue = GetRemoteServerValue(serverContext, "GetGenerateDetailPercent", batchProcessUid);
                // The remote side runs this same method, so its reply is cast straight to
                // BatchProcessServiceRunningStatus.
                if (remoteValue != null) return (BatchProcessService.BatchProcessServiceRunningStatus)remoteValue;
                return new BatchProcessService.BatchProcessServiceRunningStatus() {
                    Status = BatchProcessService.RunningStatuses.None,
                    Percent = -1
                };
            }
        }

        public static async Task<object> GetGenerateDetailPercentAsync(IClientRuntimeContext crc, Guid batchProcessUid) {
            object returnValue = await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "GetGenerateDetailPercent", new object[] { batchProcessUid });
            return returnValue;
        }

        /// <summary>
        /// Locally, Cancel only signals the service's CancellationTokenSource, so it takes effect
        /// only where the running work checks that token. When the service is not registered here,
        /// the request goes to the remote server context. The warning is logged in both cases.
        /// </summary>
        public void Cancel(PRMServerContext serverContext, Guid batchProcessUid) {
            BatchProcessService batchProcessService = GetBatchProcessService(batchProcessUid, false);
            BatchProcessLogger.Current.Warn("Cancel BatchProcess batchProcessUid {0} ", batchProcessUid);  
            if (batchProcessService != null) {
                batchProcessService.CancellationTokenSource.Cancel();
            } else {
               RemoteServerCancel(serverContext, batchProcessUid);
            }
        }
        public static async Task CancelAsync(IClientRuntimeContext crc, Guid batchProcessUid) {
            await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "Cancel", new object[] { batchProcessUid });
        }


        /// <summary>
        /// Uses the same local-then-remote lookup as GetGenerateDetailPercent and returns None when
        /// neither server knows the process.
        /// </summary>
        public BatchProcessService.RunningStatuses GetRunningStatus(PRMServerContext serverContext, Guid batchProcessUid) {
            BatchProcessService batchProcessService = GetBatchProcessService(batchProcessUid, false);
            if (batchProcessService != null) {
                return batchProcessService.RunningStatus;
            } else {
                object remoteValue = GetRemoteServerValue(serverContext, "GetRunningStatus", batchProcessUid);
                if (remoteValue != null) return (BatchProcessService.RunningStatuses)remoteValue;
                return BatchProcessService.RunningStatuses.None;
            }
        }

        public static async Task<object> GetRunningStatusAsync(IClientRuntimeContext crc, Guid batchProcessUid) {
            object returnValue = await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "GetRunningStatus", new object[] { batchProcessUid });
            return returnValue;
        }

        /// <summary>
        /// Returns "host:port" of the server running the process, with "Cancel Pending " in front
        /// once cancellation has been requested, or null when unknown. For a local service, host
        /// and port come from the current WCF channel's local address if there is one, otherwise
        /// from serverContext. For example, server app1 on port 8080 with cancellation requested
        /// gives "Cancel Pending app1:8080".
        /// </summary>
        public string GetRunningApplicationServer(PRMServerContext serverContext, Guid batchProcessUid) {
            BatchProcessService batchProcessService = GetBatchProcessService(batchProcessUid, false);
            if (batchProcessService != null) {
                Uri localServer = OperationContext.Current == null || OperationContext.Current.Channel == null ? null :  OperationContext.Current.Channel.LocalAddress.Uri;
                if (batchProcessService.CancellationTokenSource.IsCancellationRequested)
                    return string.Format("Cancel Pending {0}:{1}", localServer!=null?localServer.Host:serverContext.Server, localServer != null ? localServer.Port : serverContext.Port);
                return string.Format("{0}:{1}", localServer != null ? localServer.Host : serverContext.Server, localServer != null ? localServer.Port : serverContext.Port);
            } else {
                // We don't have it on this server context.
                using (ObjectContext objectContext = serverContext.PrmDatabase.GetObjectContext("GetBatchProcessServiceServerContext", true)) {
                    BatchProcess batchProcess = objectContext.GetObjectFromTable<BatchProcess>(batchProcessUid, ObjectContext.LoadRules.Cached);
                    // Not found.
                    if (batchProcess == null) return null;
                    // No where to locate this.
                    if (string.IsNullOrEmpty(batchProcess.RunApplicationServer)) return null;
                    // The remote reply is used only for its cancellation flag. The host and port
                    // shown come from the stored RunApplicationServer value.
                    object remoteValue = GetRemoteServerValue(serverContext, "GetGenerateDetailPercent", batchProcessUid);
                    if (remoteValue == null) return null; // No info available.
                    BatchProcessService.BatchProcessServiceRunningStatus generateDetailPercent = remoteValue as BatchProcessService.BatchProcessServiceRunningStatus;
                    Uri remoteLocalServer = new Uri(batchProcess.RunApplicationServer);
                    if (generateDetailPercent.IsCancellationRequested)
                        return string.Format("Cancel Pending {0}:{1}", remoteLocalServer.Host, remoteLocalServer.Port);
                    return string.Format("{0}:{1}", remoteLocalServer.Host, remoteLocalServer.Port);
                }
            }
        }
    
        public static async Task<object> GetRunningApplicationServerAsync(IClientRuntimeContext crc, Guid batchProcessUid) {
            object returnValue = await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "GetRunningApplicationServer", new object[] { batchProcessUid });
            return returnValue;
        }

       
        public static async Task DeleteBatchProcessAsync(IClientRuntimeContext crc, Guid batchProcessUid, Guid userUid, string workstationName) {
            await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "DeleteBatchProcess", new object[] { batchProcessUid, userUid, workstationName });
        }

        public static async Task ResetBatchProcessAsync(IClientRuntimeContext crc, Guid batchProcessUid) {
            await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "ResetBatchProcess", new object[] { batchProcessUid });
        }
        /// <summary>
        /// The preview runs under a new random uid that no other caller knows. Its registry entry
        /// therefore lasts only for this call, is always removed, and cannot be reached by status
        /// queries.
        /// </summary>
        public BatchProcessService.BatchProcessPreviewSummaryResult PreviewGenerateSummary(PRMServerContext serverContext, Guid batchProcessTypeUid, string parametersAsXml, Guid userUid) {
            Guid batchProcessUid = Guid.NewGuid();
            try {
                BatchProcessService batchProcessService = GetBatchProcessService(batchProcessUid, true);
                return batchProcessService.PreviewGenerateSummary(serverContext, batchProcessTypeUid, parametersAsXml, userUid);
            } catch (Exception) {
                throw;
            } finally {
                lock (runningBatchProcessServices) {
                    runningBatchProcessServices.Remove(batchProcessUid);
                }
            }
        }

        public static async Task<object> PreviewGenerateSummaryAsync(IClientRuntimeContext crc, Guid batchProcessTypeUid, string parametersAsXml, Guid userUid) {
            object returnValue = await SyncTaskManagerClient.StartAsync(crc.Server, typeof(BatchProcessServiceFactory), "PreviewGenerateSummary", new object[] { batchProcessTypeUid, parametersAsXml, userUid });
            return returnValue;
        }

        /// <summary>
        /// Asks the server to stage the listed detail rows of the batch process with the given
        /// stage action.
        /// </summary>
        public static async Task<object> StartStagingAsync(IClientRuntimeContext crc, Guid batchProcessUid, string stageAction, List<Guid> batchProcessDetailUids) {
            object returnValue = await SyncTaskManagerClient.StartAsync(
                crc.Server, typeof(BatchProcessServiceFactory), "StageBatchProcess", new object[] { batchProcessUid, stageAction, batchProcessDetailUids });
            return returnValue;
        }

        /// <summary>
        /// Stages against the context's PRM database and records this server's own URI as the run
        /// location.
        /// </summary>
        public void StageBatchProcess(PRMServerContext serverContext, Guid batchProcessUid, string stageAction, List<Guid> batchProcessDetailUids) {
            StageBatchProcess(serverContext.PrmDatabase, batchProcessUid, stageAction, batchProcessDetailUids, new BatchProcessServerUtil().GetLocalServerUri());
        }

        /// <summary>
        /// Can be called without a server context. A null or empty serverUri falls back to the
        /// local server URI. As with GenerateDetail, the service's return value decides whether the
        /// uid stays registered for later status and Cancel calls.
        /// </summary>
        public void StageBatchProcess(IDBContext dbContext, Guid batchProcessUid, string stageAction, List<Guid> batchProcessDetailUids, string serverUri) {
            bool remove = true;
            try {
                string serverUriResolved = !string.IsNullOrEmpty(serverUri) ? serverUri : new BatchProcessServerUtil().GetLocalServerUri();
                BatchProcessService batchProcessService = GetBatchProcessService(batchProcessUid, true);
                remove = batchProcessService.StageByBatchProcessDetail(dbContext, batchProcessUid, stageAction, batchProcessDetailUids, serverUriResolved);
            } catch (Exception) {
                throw;
            } finally {
                if (remove) {
                    lock (runningBatchProcessServices) {
                        runningBatchProcessServices.Remove(batchProcessUid);
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Combines the server and port of the ServerRuntimeContext stored in the AppDomain data
        /// slot "RuntimeContext" with the object context's database server and database. That slot
        /// must have been filled before this is called.
        /// </summary>
        public PRMServerContext CreatePrmServerContext(ObjectContext objectContext, bool isCached = false) {
            ServerRuntimeContext runtimeContext = (ServerRuntimeContext)AppDomain.CurrentDomain.GetData("RuntimeContext");
            return new PRMServerContext(runtimeContext.Server, runtimeContext.Port, objectContext.DbDataStore.DatabaseServer, objectContext.DbDataStore.Database, isCached);
        }
    }

    namespace Statements {
        /// <summary>
        /// Builds the notification request through the injected request creator and sends it
        /// through the injected sending service.
        /// </summary>
        public class StatementNotificationSenderService : IStatementNotificationSenderService {
            private readonly IAccountResponsiblePartyNotificationRequestCreator accountResponsiblePartyNotificationRequestCreator;
            private readonly INotificationSendingService notificationSendingService;

            public StatementNotificationSenderService(
                IAccountResponsiblePartyNotificationRequestCreator accountResponsiblePartyNotificationRequestCreator,
                INotificationSendingService notificationSendingService) {
                this.accountResponsiblePartyNotificationRequestCreator = accountResponsiblePartyNotificationRequestCreator;
                this.notificationSendingService = notificationSendingService;
            }

            /// <summary>
            /// When the uid is empty or no detail is found, returns a failed status carrying a
            /// fatal error instead of throwing. Otherwise it returns the status reported by the
            /// sending service.
            /// </summary>
            public NotificationStatus SendStatementAvailableNotification(ObjectContext objectContext, Guid statementBatchDetailUid) {
                StatementBatchDetail statementBatchDetail = GetStatementBatchDetail(objectContext, statementBatchDetailUid);
                if (statementBatchDetail == null) {
                    NotificationStatus notificationStatus = new NotificationStatus {
                        IsSuccess = false
                    };
                    notificationStatus.SetFatalError("Unable to Send Statement Available Notification", string.Format("Unable to locate StatementBatchDetail {0}",
                        statementBatchDetailUid));
                    return notificationStatus;
                }
                Guid accountResponsiblePartyUid = statementBatchDetail.AccountResponsiblePartyUid;
                // The notification records the statement detail as its transaction object, by type
                // name and uid.
                List<SerializeableInstanceUidWithObjectType> requestObjects = new List<SerializeableInstanceUidWithObjectType> {
                    new SerializeableInstanceUidWithObjectType {
                        ObjectType = typeof(StatementBatchDetail).ToString(), Uid = statementBatchDetailUid
                }
            };
                var formattingTemplate = GetStatementAvailableFormattingTemplate(accountResponsiblePartyUid);
                // The callback carries the statement batch detail uid and the account responsible party uid.
                var callbackHandler = CreateCallbackHandler(statementBatchDetailUid, accountResponsiblePartyUid);
                var accountResponsiblePartyNotificationRequest = accountResponsiblePartyNotificationRequestCreator.CreateRequest(
                    accountResponsiblePartyUid,
                    formattingTemplate,
                    Guid.Empty,
                    NotificationSendGroup.PatientStatements,
                    callbackHandler,
                    true,
                    false,
                    messageTypeDescription: "Responsible Party Statement",
                    notificationTransactions: requestObjects);
                var notificationSendStatus = notificationSendingService.SendNotification(accountResponsiblePartyNotificationRequest);
                return notificationSendStatus;
            }

            /// <summary>
            /// The callback handler is identified by the assembly-qualified name that
            /// StatementsNotificationEventCallbackHandler supplies. Its arguments carry the detail
            /// uid as Uid1 and the party uid as Uid2, so the handler must read them in that order.
            /// </summary>
            private Services.Notifications.Models.NotificationEventCallbackDefinition
                CreateCallbackHandler(Guid batchProcessDetailUid, Guid accountResponsiblePartyUid) {
                string aqn = StatementsNotificationEventCallbackHandler.GetAqnString();
                var size = new Services.Notifications.Models.NotificationEventCallbackDefinition {
                    CallbackAqn = aqn,
                    CallbackArgs = new Services.Notifications.Models.NotificationEventCallbackArgs {
                        Uid1 = batchProcessDetailUid,
                        Uid2 = accountResponsiblePartyUid
                    }
                };
                return size;
            }


            private StatementBatchDetail GetStatementBatchDetail(ObjectContext objectContext, Guid statementbatchDetailUid) {
                // An empty uid returns null without a lookup. The caller treats null from either
                // path as "not found".
                if (statementbatchDetailUid.Equals(Guid.Empty)) return null;
                StatementBatchDetailFactory ersionFac = new StatementBatchDetailFactory(objectContext);
                return ersionFac.FindObject(statementbatchDetailUid);
            }

            private FormattingTemplates.FormattingTemplateIdentifier GetStatementAvailableFormattingTemplate(Guid accountResponsiblePartyUid) {
                // Selects the default portal statement email template and roots it at the
                // responsible party, so the template is filled from that party's data.
                return new FormattingTemplates.FormattingTemplateIdentifier {
                    FormattingTemplateUid = SystemGuid.DefaultPortalAccountResponsiblePartyStatementEmailTemplate,
                    RootObjectUid = accountResponsiblePartyUid
                };
            }
        }
    }
}
