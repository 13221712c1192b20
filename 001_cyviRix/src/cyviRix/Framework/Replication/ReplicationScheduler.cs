/*
 * Runs one replication loop per cache database as a background service task. Start registers the
 * instance in a shared table keyed by the lowercased cache connect string, logs in with retries,
 * then hands over to Run, which loops until Cancel is set. Each pass re-checks login, versions and
 * configuration through HandleLoginAndRegister, then StartupReplication moves a stored process
 * state through the upload, download and purge-expired phases, each phase writing the next state
 * into a Replication.ProcessStatus settings row. Between passes it waits for an interval taken
 * from the master server or from local settings, and ForceReplicationNow can cut that wait short
 * through the instance's event. Remote calls go through WCF with up to five attempts, and an
 * EndpointNotFoundException moves the scheduler to its terminate state.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ServiceModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Neo.Core;
using Neo.Database;
using Neo.Core.Util;
using Neo.Core.Qualifiers;

using cyviRix.Framework.Util;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Net;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Replication;

using ApplicationServer.Interfaces;

using log4net;
using log4net.Core;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// Implements IServiceTask so the task manager can run it. One instance serves one master/cache
    /// server pair and keeps that pair's state from one pass to the next.
    /// </summary>
    public class ReplicationScheduler : IServiceTask
    {
        /// <summary>
        /// Filled on first use by the Logger property, which builds it from _servers, and then
        /// reused.
        /// </summary>
        protected ILog _replicationLogger = null;
        /// <summary>
        /// Lifecycle state that every phase loop checks. EndpointNotFoundException handlers and the
        /// terminating branch in Run set it to terminate, and LogReplicationException receives it
        /// by ref and may change it too. Once it is terminate, the phase loops return false and Run
        /// shuts down on its next pass.
        /// </summary>
        ReplicationSchedulerState _state = ReplicationSchedulerState.start;
        protected bool _attemptedRunScriptInResponseToVersionMismatch = false;
        /// <summary>
        /// Set in Start from the first PRMServerPairContext passed in. Every other member reads it,
        /// so no other method can run before Start has set it.
        /// </summary>
        protected PRMServerPairContext _servers = null;
        /// <summary>
        /// The full context array from Start. It is passed on to the download GetChanges call and
        /// to the master's PurgePatient call.
        /// </summary>
        private IContext[] _contexts = null;
        /// <summary>
        /// Phase stored for this cache machine. It stays null until LoadProcessStatusFromDB fills
        /// it, and GetReplicationModeFromMasterServer can force it to None or UploadOnly when the
        /// mode changes.
        /// </summary>
        protected ReplicationProcessState? _processState = null;
        /// <summary>
        /// Phase the master returns from GetReplicationMode. When not null it takes priority over
        /// _processState in ProcessState, and it stops UpdateProcessStatusFromDB from writing
        /// anything.
        /// </summary>
        protected ReplicationProcessState? _overrideProcessState = null;
        /// <summary>
        /// Last replication mode the master reported. Null means it has not been fetched yet, and a
        /// change in value is what triggers the forced phase in GetReplicationModeFromMasterServer.
        /// </summary>
        protected ListCacheMachineBase.ReplicationModes? _replicationMode = null;
        /// <summary>
        /// Master-side queue entry that comes with an override phase.
        /// DeleteOverrideProcessStateQueue removes it on the master at the start of each phase.
        /// </summary>
        protected Guid? _overrideProcessStateQueueUid = null;

        /// <summary>
        /// Reported to the task manager. The text is fixed and does not follow progress.
        /// </summary>
        public string StatusMessage
        {
            get
            {
                return "Running";
            }
        }

        /// <summary>
        /// Always 0, because the scheduler loops without end and keeps no measure of how far it has
        /// got.
        /// </summary>
        public int StatusPercentComplete
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Run checks this only at the top of its loop. Setting it therefore ends Run after the
        /// current pass, including that pass's full wait, because the one-second wait loop does not
        /// check it.
        /// </summary>
        protected bool _cancel = false;
        /// <summary>
        /// Manual-reset event. ForceReplicationNow sets it to end the wait between passes, and Run
        /// resets it after each wait. If it is set while a pass is running it stays signalled, so
        /// the next wait ends at once.
        /// </summary>
        protected ManualResetEvent _runNowEvent = new ManualResetEvent(false);

        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }

        /// <summary>
        /// Created from the server pair on the first HandleLoginAndRegister call and kept
        /// afterwards. ValidateSTSConfig, ProcessCriticalItem and ProcessMergeItem use it directly,
        /// so they depend on a login having run first.
        /// </summary>
        private PRMReplicationUtil _ru = null;
        /// <summary>
        /// Cache machine uid, cached by GetCacheMachineUid. Guid.Empty means it has not been
        /// fetched, so a lookup that returns empty is repeated on the next call. The purge phase
        /// passes this field straight to GetPatients after calling GetCacheMachineUid.
        /// </summary>
        private Guid _myUid = Guid.Empty;
        private const string _replicationSchedulerTask = "Replication Scheduler task";
        /// <summary>
        /// Registry, shared by the whole process, of running schedulers keyed by lowercased cache
        /// connect string. Hashtable.Synchronized makes single reads and writes thread-safe. When a
        /// later Start uses the same key, it replaces the earlier entry.
        /// </summary>
        protected static Hashtable _schedulers = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// Sets a scheduler going, as a background service task, for each cache database the server replicates with
        /// (runtime.ReplicationClients: the server is their replication server, or runs them as a client); returns
        /// how many were started, 0 when the server is neither.
        /// </summary>
        public static int StartSchedulers(ServerRuntimeContext runtime, ServiceTaskManager taskManager)
        {
            foreach (PRMServerPairContext servers in runtime.ReplicationClients)
            {
                // Each task gets a new scheduler and a one-element context array holding its
                // server pair, which is the context Start looks for. Start ignores its parameters,
                // so null is passed.
                taskManager.StartServerAsyncTask(new ReplicationScheduler(), null, true, new IContext[] { servers }, Environment.MachineName);
            }
            return runtime.ReplicationClients.Count;
        }

        /// <summary>
        /// Finds the scheduler by the same lowercased connect string that Start registers, so the
        /// match ignores case. It throws ApplicationException when no scheduler has started for
        /// that database. It only sends a signal: the pass itself runs on the scheduler's own
        /// thread.
        /// </summary>
        public static void ForceReplicationNow(DBContext cacheDB)
        {
            object obj = _schedulers[cacheDB.ConnectString.ToLower()];
            if (obj == null)
            {
                throw new ApplicationException("Failed to find cache client " + cacheDB.ConnectString + " in ForceReplicationNow");
            }

            ReplicationScheduler replicationSchedule = obj as ReplicationScheduler;
            // Setting the event ends Run's current one-second wait. If Run is in the middle of a
            // pass, the event stays set and the next wait ends immediately.
            replicationSchedule._runNowEvent.Set();
        }

        /// <summary>
        /// Runs synchronously. After the first login loop it calls Run, so it returns only when Run
        /// ends through Cancel, termination or an exception, and the return value is always null.
        /// </summary>
        public object Start(object[] parameters, IContext[] contexts)
        {
            _contexts = contexts;

            // Only the first PRMServerPairContext is taken. The other contexts are ignored here
            // but kept in _contexts.
            foreach (IContext context in contexts)
            {
                if (context is PRMServerPairContext)
                {
                    _servers = (PRMServerPairContext)context;
                    break;
                }
            }

            if (_servers == null)
            {
                throw new ApplicationException("Replication Scheduler task was started without a server runtime context");
            }

            // Registration happens before any login, so ForceReplicationNow can already find this
            // instance while startup is still retrying.
            _schedulers[_servers.CacheServer.PrmDatabase.ConnectString.ToLower()] = this;

            // Allows up to five attempts. A NotAuthenticatedException on attempts 0 to 3 retries
            // at once without consulting HandleRetry; other errors retry only when HandleRetry(ex,
            // retry) allows it. If HandleRetry still allows a retry on the fifth attempt, the loop
            // just ends and Run starts anyway.
            for (int retry = 0; retry < 5; retry++)
            {
                try
                {
                    HandleLoginAndRegister(_servers);
                    // This status write sits in the same try as the login, so if the write fails
                    // the attempt counts as failed and goes through the same retry rules.
                    ReplicationStatusInfo.SetReplicationStatus(_servers, GetCacheMachineUid(_servers), true, "Replication started", null, ReplicationStatusType.Info, _ru, Logger);
                }
                catch (Exception ex)
                {
                    string status = string.Empty;
                    // Fills status with readable text, and through the ref _state it may move the
                    // scheduler to terminate.
                    LogReplicationException(false, ex, ref status);
                    if (PRMReplicationUtil.IsExceptionOfType(ex, typeof(EndpointNotFoundException)))
                    {
                        try
                        {
                            string message = "Replication is shutting down.";
                            if (!string.IsNullOrEmpty(status))
                            {
                                message = status;
                            }
                            // Best-effort status write. Its own failure is swallowed so that the
                            // EndpointNotFoundException that caused it is the one rethrown.
                            ReplicationStatusInfo.SetLocalCacheServerReplicationStatus(_servers, GetCacheMachineUid(_servers), message, null, ReplicationStatusType.Info, _ru, Logger);
                        }
                        catch
                        {
                        }
                        throw;
                    }

                    if ((retry < 4) && PRMReplicationUtil.IsExceptionOfType(ex, typeof(NotAuthenticatedException)))
                    {
                        continue;
                    }
                    if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                    {
                        throw;
                    }
                    continue;
                }
                break;
            }
            Run();
            return null;
        }

        /// <summary>
        /// Each pass runs login and validation, then the terminate check, one StartupReplication
        /// cycle, and the wait. ReplicationConfigurationException, ThreadAbortException and
        /// AppDomainUnloadedException move the scheduler to terminate, cancel the maintenance tasks
        /// and rethrow. Fatal exceptions are rethrown. Every other exception is logged and the loop
        /// goes straight into another pass without waiting, because the catch comes after the wait.
        /// </summary>
        public void Run()
        {
            while (!Cancel)
            {
                try
                {
                    HandleLoginAndRegister(_servers);
                    // The terminate state is normally set inside StartupReplication before it
                    // rethrows, and the next pass picks it up here. This happens only after
                    // HandleLoginAndRegister has succeeded, since a login that throws skips this
                    // check.
                    if (_state == ReplicationSchedulerState.terminate)
                    {
                        TerminateMaintenanceTask();
                        // Reads the last recorded connection error for this machine from the cache
                        // database so it can go into the shutdown message.
                        string lastReplicationError = ReplicationStatusInfo.GetConnectionStatus(_servers.CacheServer.PrmDatabase, GetCacheMachineUid(_servers));
                        string message = "Replication is shutting down.";
                        if (!string.IsNullOrEmpty(lastReplicationError))
                        {
                            message = " The last error was: " + lastReplicationError;
                        }
                        Logging.LogError(Logger, message);
                        ReplicationStatusInfo.SetReplicationStatus(_servers, GetCacheMachineUid(_servers), true, message, null, ReplicationStatusType.Info, _ru, Logger);
                        break;
                    }
                    // Run ignores the return value. A failed phase has already been logged and has
                    // its status recorded.
                    StartupReplication();
                    // Interval in seconds, waited one second at a time. For example, 30 gives up
                    // to thirty one-second waits, which end early when _runNowEvent is set. A
                    // value of 0 or less skips the wait entirely and the next pass starts at once.
                    int replicationInterval = GetReplicationInterval(_servers, GetCacheMachineUid(_servers), Logger);
                    for (int i = 0; i < replicationInterval; i++)
                    {
                        if (_runNowEvent.WaitOne(1000, false))
                        {
                            break;
                        }
                    }
                    // Clears the signal that ended the wait, so the next pass waits its full
                    // interval unless it is signalled again.
                    _runNowEvent.Reset();
                }
                catch (Exception ex)
                {
                    Logging.LogError(Logger, "Exception in triggering replication", ex);
                    // These three exception types are the only ones that make Run end through
                    // termination. It also cancels the maintenance tasks, so that work does not
                    // continue without a scheduler.
                    if (PRMReplicationUtil.IsExceptionOfType(ex, typeof(ReplicationConfigurationException)) || PRMReplicationUtil.IsExceptionOfType(ex, typeof(System.Threading.ThreadAbortException)) || PRMReplicationUtil.IsExceptionOfType(ex, typeof(AppDomainUnloadedException)))
                    {
                        _state = ReplicationSchedulerState.terminate;
                        TerminateMaintenanceTask();
                        throw;
                    }
                    else if (RetryableSqlExceptionMapper.IsRetryableException(ex))
                    {
                        // Continue on, even though this could be repetitive
                        continue;
                    }
                    else if (ReplicationExceptionUtil.IsFatalException(ex))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure one healthy ReplicationMaintenanceTask exists. It first disposes tasks that
        /// ended with an exception, then reuses a remaining task or starts a new one by type name.
        /// Nothing happens unless args[0] is a non-empty Guid, contexts contains a server pair, and
        /// download is enabled for that uid. Every exception is logged and swallowed, so callers
        /// never see a failure.
        /// </summary>
        public static void StartDownloadTask(IContext[] contexts, object[] args, ILog logger)
        {
            ServiceTaskManager serviceTaskManager = null;
            AsyncTask[] asyncTask = null;
            AsyncTask task = null;
            Guid myUid = Guid.Empty;
            PRMServerPairContext servers = null;
            try
            {
                // The Guid check guards the cast. Without a Guid as the first argument, myUid
                // stays empty and no task is touched.
                if (args != null && args.Count() > 0 && args[0] is Guid)
                {
                    myUid = (Guid)args[0];
                    // OfType also skips null entries. FirstOrDefault gives null when no server
                    // pair is present, which stops the method at the next check.
                    servers = contexts.OfType<IContext>().FirstOrDefault(s => s is PRMServerPairContext) as PRMServerPairContext;
                }
                if (!myUid.Equals(Guid.Empty) && servers != null)
                {
                    if (ReplicationServiceTask.IsDownloadEnabled(servers, myUid))
                    {
                        serviceTaskManager = new ServiceTaskManager();
                        asyncTask = ServiceTaskManager.GetAsyncTask(typeof(ReplicationMaintenanceTask));
                        if (asyncTask != null && asyncTask.Count() > 0)
                        {
                            // Keeps only tasks whose ThrownException is set. Disposing them lets
                            // the lookup below see only tasks that are still usable.
                            asyncTask = asyncTask.Where(s => s.ThrownException != null).ToArray();
                            if (asyncTask != null && asyncTask.Count() > 0)
                            {
                                for (int indx = 0; indx < asyncTask.Count(); indx++)
                                {
                                    task = asyncTask.ElementAt(indx);
                                    if (task != null)
                                    {
                                        serviceTaskManager.Dispose(task.ID);
                                    }
                                }
                            }
                        }
                        // Asks again after the disposals, so only tasks that survived them are
                        // considered for reuse.
                        asyncTask = ServiceTaskManager.GetAsyncTask(typeof(ReplicationMaintenanceTask));
                        if (asyncTask != null && asyncTask.Count() > 0)
                        {
                            task = asyncTask.FirstOrDefault();
                            if (task != null)
                            {
                                // True only when some argument is exactly the string
                                // "StartDownload".
                                if (args.Any(s =>
                                {
                                    bool r = false;
                                    if (s is string && s.Equals("StartDownload"))
                                    {
                                        r = true;
                                    }
                                    return r;
                                }))
                                {
                                    // Restarts the existing task instance with the new arguments
                                    // instead of creating a second task.
                                    serviceTaskManager.StartServerAsyncTask(task.Instance, args as object[], false, contexts, Environment.MachineName);
                                }
                                // Returns whether or not the task was restarted, so an existing
                                // task is never duplicated.
                                return;
                            }
                        }
                        // Reached only when no task of this type is left. The task is created from
                        // its assembly-qualified type name in FrameworkBO.
                        serviceTaskManager.StartServerAsyncTask("cyviRix.Framework.Replication.ReplicationMaintenanceTask, FrameworkBO", args as object[], false, contexts);
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                Logging.LogError(logger, "Error occurs in StartDownloadTask", ex);
            }
            finally
            {
                task = null;
                asyncTask = null;
                serviceTaskManager = null;
                servers = null;
            }
            return;
        }

        #region Startup Replication
        /// <summary>
        /// Runs one replication cycle. When the master is disconnected it only logs in again and
        /// records a status. Otherwise it reloads the phase, checks the STS setup, makes sure the
        /// maintenance task exists, and runs the upload, download and purge phases in that order.
        /// Each phase runs only when ProcessState equals its own state and on success hands over to
        /// the next, so a single cycle can run none, some or all three. Returns false after any
        /// caught error or termination, true otherwise.
        /// </summary>
        protected bool StartupReplication()
        {
            bool complete = true;
            string status = string.Empty;
            string lastReplicationError = string.Empty;

            if (!_servers.MasterServer.IsServerConnected)
            {
                try
                {
                    // Stops early if a previous step has already decided to terminate.
                    if (_state == ReplicationSchedulerState.terminate)
                    {
                        return false;
                    }
                    HandleLoginAndRegister(_servers);
                    // Written only after the login has succeeded, because it shares the try with
                    // it.
                    ReplicationStatusInfo.SetReplicationStatus(_servers, GetCacheMachineUid(_servers), true, "Disconnected from the master server", null, ReplicationStatusType.Info, _ru, Logger);
                }
                catch (Exception ex)
                {
                    LogReplicationException(false, ex, ref status);
                    complete = false;
                    if (PRMReplicationUtil.IsExceptionOfType(ex, typeof(EndpointNotFoundException)))
                    {
                        // Sets terminate so that Run shuts down on its next pass; the exception
                        // still goes up to Run's catch.
                        _state = ReplicationSchedulerState.terminate;
                        try
                        {
                            string message = "Replication is shutting down.";
                            ReplicationStatusInfo.SetLocalCacheServerReplicationStatus(_servers, GetCacheMachineUid(_servers), message, null, ReplicationStatusType.Info, _ru, Logger);
                        }
                        catch
                        {
                        }
                        throw;
                    }
                }
            }
            else
            {
                // Refreshes the mode and override from the master and, where needed, the stored
                // phase, before the upload check reads ProcessState.
                LoadProcessStatusFromDB(GetCacheMachineUid(_servers), Logger);
                ValidateSTSConfig();
                // Acts only while _state is start. Each cycle can therefore start the maintenance
                // task again if it has gone.
                ConfigureMaintenanceTask();

                /////////////////////upload
                bool isUpload = true;
                bool skipCreateConflictMessage = false;
                // Default values only. GetProcessStartUpInfo overwrites all three before they are
                // used.
                DateTime processStartupDateTime = DateTime.UtcNow;
                Dictionary<string, long> processStartupSyncVersions = null;
                // Same five-attempt rules as Start, with one more exit: a
                // ReplicationOverrideProcessStartException ends this phase's loop without
                // rethrowing, and the cycle carries on to the next phase.
                for (int retry = 0; retry < 5; retry++)
                {
                    try
                    {
                        if (ReplicationSchedulerState.terminate == _state)
                        {
                            return false;
                        }

                        // When the phase is not UploadOnly the try does nothing and the loop
                        // breaks on its first pass.
                        if (ReplicationProcessState.UploadOnly == ProcessState)
                        {
                            HandleLoginAndRegister(_servers);
                            ReplicationStatusInfo.SetProcessStartStatus(_servers, GetCacheMachineUid(_servers), isUpload, "Upload Started", DateTime.UtcNow, ReplicationStatusType.ProcessUploadStart, _ru, Logger);
                            // For upload, the start time and sync anchors come from the local
                            // cache database.
                            GetProcessStartUpInfo(isUpload, out skipCreateConflictMessage, out processStartupDateTime, out processStartupSyncVersions);
                            DeleteOverrideProcessStateQueue();
                            using (ReplicationCacheTables replicationTables = new ReplicationCacheTables())
                            {
                                replicationTables.ProcessStartDateTime = processStartupDateTime;
                                replicationTables.ProcessSyncReceivedAnchors = processStartupSyncVersions;
                                replicationTables.SkipCreateConflictMessage = skipCreateConflictMessage;
                                // SaveData belongs to the same replicationTables object and stays
                                // subscribed only while GetChanges runs. Removing it with a new
                                // delegate works because delegates compare equal by target and
                                // method.
                                replicationTables.SyncTableEvent += new EventHandler<ReplicationSyncTableEventArgs>(replicationTables.SaveData);
                                try
                                {
                                    //start upload process logic
                                    replicationTables.GetChanges(_servers, GetCacheMachineUid(_servers), isUpload, Logger);
                                }
                                finally
                                {
                                    replicationTables.SyncTableEvent -= new EventHandler<ReplicationSyncTableEventArgs>(replicationTables.SaveData);
                                }
                            }
                            // Moves the phase to DownloadOnly only after the upload has finished.
                            // Under any mode other than ReplicateEverything, or while an override
                            // is active, this call does nothing and the phase stays the same.
                            UpdateProcessStatusFromDB(GetCacheMachineUid(_servers), ReplicationProcessState.DownloadOnly);
                            // Upload start-up info lives in the local cache database, so it is
                            // deleted there without WCF.
                            DeleteProcessStartUpInfo(_servers, GetCacheMachineUid(_servers), isUpload, Logger);
                            // status holds the text from the most recent LogReplicationException
                            // call. For example, if attempt 1 fails and attempt 2 succeeds, the
                            // completion message carries attempt 1's text instead of "OK".
                            ReplicationStatusInfo.SetProcessCompleteStatus(_servers, GetCacheMachineUid(_servers), isUpload, "Upload Completed - " + (string.IsNullOrEmpty(status) ? "OK" : status), DateTime.UtcNow, ReplicationStatusType.ProcessUploadComplete, _ru, Logger);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogReplicationException(true, ex, ref status);
                        complete = false;
                        if (PRMReplicationUtil.IsExceptionOfType(ex, typeof(EndpointNotFoundException)))
                        {
                            _state = ReplicationSchedulerState.terminate;
                            try
                            {
                                string message = "Replication is shutting down.";
                                ReplicationStatusInfo.SetLocalCacheServerReplicationStatus(_servers, GetCacheMachineUid(_servers), message, null, ReplicationStatusType.Info, _ru, Logger);
                            }
                            catch
                            {
                            }
                            throw;
                        }

                        // An override process has started on the master side. This phase stops
                        // retrying and the cycle moves on, with complete already set to false.
                        if (PRMReplicationUtil.IsExceptionOfType(ex, typeof(ReplicationOverrideProcessStartException)))
                        {
                            break;
                        }
                        if ((retry < 4) && PRMReplicationUtil.IsExceptionOfType(ex, typeof(NotAuthenticatedException)))
                        {
                            continue;
                        }
                        if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                        {
                            throw;
                        }
                        continue;
                    }
                    break;
                }
                /////////////////////download
                LoadProcessStatusFromDB(GetCacheMachineUid(_servers), Logger);

                // From here on the same locals serve the download phase, with fresh default
                // start-up values.
                isUpload = false;
                processStartupDateTime = DateTime.UtcNow;
                processStartupSyncVersions = null;

                for (int retry = 0; retry < 5; retry++)
                {
                    try
                    {
                        if (ReplicationSchedulerState.terminate == _state)
                        {
                            return false;
                        }

                        if (ReplicationProcessState.DownloadOnly == ProcessState)
                        {
                            HandleLoginAndRegister(_servers);
                            // Fetches the cache machine XML from the master and saves it locally
                            // before the download starts.
                            UpdateCacheMachine(_servers, GetCacheMachineUid(_servers), isUpload, Logger);
                            ReplicationStatusInfo.SetProcessStartStatus(_servers, GetCacheMachineUid(_servers), isUpload, "Download Started", DateTime.UtcNow, ReplicationStatusType.ProcessDownloadStart, _ru, Logger);
                            // For download, the start time and anchors come from the master server
                            // rather than the local database.
                            GetProcessStartUpInfo(isUpload, out skipCreateConflictMessage, out processStartupDateTime, out processStartupSyncVersions);
                            // Merge items are applied before the main download, using the same
                            // start time and anchors.
                            ProcessMergeItem(GetCacheMachineUid(_servers), isUpload, skipCreateConflictMessage, processStartupDateTime, processStartupSyncVersions);
                            DeleteOverrideProcessStateQueue();
                            using (ReplicationCacheTables replicationTables = new ReplicationCacheTables())
                            {
                                replicationTables.ProcessStartDateTime = processStartupDateTime;
                                replicationTables.ProcessSyncReceivedAnchors = processStartupSyncVersions;
                                replicationTables.SkipCreateConflictMessage = skipCreateConflictMessage;
                                replicationTables.SyncTableEvent += new EventHandler<ReplicationSyncTableEventArgs>(replicationTables.SaveData);
                                try
                                {
                                    //start download process logic
                                    replicationTables.GetChanges(_servers, GetCacheMachineUid(_servers), isUpload, Logger, _contexts);
                                }
                                finally
                                {
                                    replicationTables.SyncTableEvent -= new EventHandler<ReplicationSyncTableEventArgs>(replicationTables.SaveData);
                                }
                            }
                            // Moves the phase to PurgeExpired, subject to the same mode and
                            // override conditions as the upload step.
                            UpdateProcessStatusFromDB(GetCacheMachineUid(_servers), ReplicationProcessState.PurgeExpired);
                            // Download start-up info lives on the master, so it is deleted through
                            // WCF.
                            DeleteProcessStartUpInfo(_servers, GetCacheMachineUid(_servers), isUpload, Logger);
                            ReplicationStatusInfo.SetProcessCompleteStatus(_servers, GetCacheMachineUid(_servers), isUpload, "Download Completed - " + (string.IsNullOrEmpty(status) ? "OK" : status), DateTime.UtcNow, ReplicationStatusType.ProcessDownloadComplete, _ru, Logger);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogReplicationException(false, ex, ref status);
                        complete = false;
                        if (PRMReplicationUtil.IsExceptionOfType(ex, typeof(EndpointNotFoundException)))
                        {
                            _state = ReplicationSchedulerState.terminate;
                            try
                            {
                                string message = "Replication is shutting down.";
                                ReplicationStatusInfo.SetLocalCacheServerReplicationStatus(_servers, GetCacheMachineUid(_servers), message, null, ReplicationStatusType.Info, _ru, Logger);
                            }
                            catch
                            {
                            }
                            throw;
                        }

                        if (PRMReplicationUtil.IsExceptionOfType(ex, typeof(ReplicationOverrideProcessStartException)))
                        {
                            break;
                        }
                        if ((retry < 4) && PRMReplicationUtil.IsExceptionOfType(ex, typeof(NotAuthenticatedException)))
                        {
                            continue;
                        }
                        if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                        {
                            throw;
                        }
                        continue;
                    }
                    break;
                }
                // Reloads once more so the purge check sees the state the download wrote.
                LoadProcessStatusFromDB(GetCacheMachineUid(_servers), Logger);
                ////////////////////////purgeexpired
                processStartupSyncVersions = null;
                string patientsToPurgeXML = string.Empty;
                // Fetched before the loop, which also fills _myUid for the GetPatients call below.
                Guid myUid = GetCacheMachineUid(_servers);
                // This using has no braces, so one object context spans all five purge attempts.
                // It is used only for the global-replication check.
                using (ObjectContext context = _servers.CacheServer.PrmDatabase.GetObjectContext(GetType().ToString(), true))
                for (int retry = 0; retry < 5; retry++)
                {
                    try
                    {
                        if (ReplicationSchedulerState.terminate == _state)
                        {
                            return false;
                        }

                        if (ReplicationProcessState.PurgeExpired == ProcessState)
                        {
                            DeleteOverrideProcessStateQueue();
                            // Asks the master for the list of patients for this machine and passes
                            // it unchanged to PurgePatient.
                            string patients = WCFConnectionCache.Invoke<IReplicationUtilities, string>(service => service.GetPatients(_servers.MasterServer.PrmDatabase, Environment.MachineName, _myUid), _servers.MasterServer.GetURI, null, null, null, true);
                            // Purging is requested only after global replication is done.
                            // Otherwise patientsToPurgeXML stays empty and the phase goes straight
                            // back to UploadOnly.
                            if (ReplicationClientRegistration.IsGlobalReplicationDone(context))
                            {
                                // PurgePatient fills patientsToPurgeXML through the out argument
                                // captured by the lambda.
                                WCFConnectionCache.Invoke<IReplicationUtilities, string>(service => service.PurgePatient(patients, _contexts, out patientsToPurgeXML), _servers.MasterServer.GetURI, null, null, null, true);
                            }

                            // An empty string or the bare "<tables/>" element both count as
                            // nothing to purge.
                            if (!string.IsNullOrEmpty(patientsToPurgeXML) && patientsToPurgeXML != "<tables/>")
                            {
                                XmlDocument doc = new XmlDocument();
                                doc.LoadXml(patientsToPurgeXML);
                                IEnumerable<XmlElement> elemList = doc.SelectNodes("tables/table").OfType<XmlElement>();
                                // OfType never returns null, so this catches a list with no table
                                // elements. That case goes on to the next attempt, which fetches
                                // and purges again; if every attempt sees it, the loop ends with
                                // the phase still PurgeExpired.
                                if (elemList == null || elemList.Count() <= 0)
                                {
                                    continue;
                                }
                                foreach (XmlElement elem in elemList)
                                {
                                    Guid patientUid = Guid.Empty;
                                    // Elements whose uid attribute is missing, not a valid Guid or
                                    // empty are skipped without a log entry.
                                    if (Guid.TryParse(elem.GetAttribute("uid"), out patientUid) && !patientUid.Equals(Guid.Empty))
                                    {
                                        using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
                                        {
                                            // Re-reads the start time and anchors from the local
                                            // cache database for each patient, so every purge uses
                                            // the current values.
                                            replicationUtil.GetProcessStartUpInfo(_servers.CacheServer.PrmDatabase, Environment.MachineName, true, out processStartupDateTime, out processStartupSyncVersions);
                                        }
                                        // Each patient gets its own five attempts. A failure that
                                        // HandleRetry rejects escapes to the outer catch, which
                                        // may retry the whole purge phase from the patient list
                                        // onward.
                                        for (int purgePatientRetry = 0; purgePatientRetry < 5; purgePatientRetry++)
                                        {
                                            try
                                            {
                                                using (ReplicationCacheTables replicationTables = new ReplicationCacheTables())
                                                {
                                                    replicationTables.ProcessStartDateTime = processStartupDateTime;
                                                    replicationTables.ProcessSyncReceivedAnchors = processStartupSyncVersions;
                                                    replicationTables.SkipCreateConflictMessage = skipCreateConflictMessage;
                                                    // Purges the "Person" entity with this patient's uid
                                                    // from the cache database.
                                                    replicationTables.Purge(_servers, myUid, "Person", patientUid);
                                                }
                                                break;
                                            }
                                            catch (Exception ex)
                                            {
                                                Logging.LogError(Logger, string.Format("Failed to purge patient {0}", patientUid), ex);
                                                if (!ReplicationExceptionUtil.HandleRetry(ex, purgePatientRetry))
                                                {
                                                    throw;
                                                }
                                            }
                                        }
                                    }
                                }
                                // Once a non-empty purge list has been handled, the state is
                                // moved back to UploadOnly and the retry loop ends here.
                                UpdateProcessStatusFromDB(GetCacheMachineUid(_servers), ReplicationProcessState.UploadOnly);
                                break;
                            }
                            // Also reached when the list is empty or global replication is not yet
                            // done, so the phase returns to UploadOnly either way and the next
                            // cycle starts over.
                            UpdateProcessStatusFromDB(GetCacheMachineUid(_servers), ReplicationProcessState.UploadOnly);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogReplicationException(false, ex, ref status);
                        complete = false;
                        if (PRMReplicationUtil.IsExceptionOfType(ex, typeof(EndpointNotFoundException)))
                        {
                            _state = ReplicationSchedulerState.terminate;
                            try
                            {
                                string message = "Replication is shutting down.";
                                ReplicationStatusInfo.SetLocalCacheServerReplicationStatus(_servers, GetCacheMachineUid(_servers), message, null, ReplicationStatusType.Info, _ru, Logger);
                            }
                            catch
                            {
                            }
                            throw;
                        }
                        // Unlike upload and download, this loop has no
                        // ReplicationOverrideProcessStartException case; such an exception goes
                        // through the auth and HandleRetry checks like any other.
                        if ((retry < 4) && PRMReplicationUtil.IsExceptionOfType(ex, typeof(NotAuthenticatedException)))
                        {
                            continue;
                        }
                        if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                        {
                            throw;
                        }
                        continue;
                    }
                    break;
                }
            }

            // False when any phase caught an exception, even if a later retry in that phase
            // succeeded.
            return complete;
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Passes _state by ref so the shared logging helper can move the scheduler to terminate,
        /// and returns readable text in status for the completion messages.
        /// </summary>
        protected void LogReplicationException(bool isUpload, Exception ex, ref string status)
        {
            PRMReplicationUtil.LogReplicationException(isUpload, ex, ref status, ref _state, Logger);
        }

        /// <summary>
        /// Built from _servers on first access and cached afterwards, so the first access must come
        /// after Start has set _servers.
        /// </summary>
        protected ILog Logger
        {
            get
            {
                if (_replicationLogger == null)
                {
                    _replicationLogger = PRMReplicationUtil.GetLogger(_servers);
                }
                return _replicationLogger;
            }
        }

        /// <summary>
        /// Called before almost every operation, so each call repeats the remote checks. In order,
        /// it logs in and registers, reloads the replication rules from the master database,
        /// creates _ru once, runs the version check, and records the logon time. Once global
        /// replication is done it also checks that this machine exists in the cache database and
        /// validates its configuration with the master. Before that point it returns early, because
        /// the machine row may not exist yet.
        /// </summary>
        protected void HandleLoginAndRegister(PRMServerPairContext servers)
        {
            Register.HandleLoginAndRegister(servers);

            //reload replication configuration
            ReplicationRuleConfig.LoadReplicationConfig(servers.MasterServer.PrmDatabase, true);

            if (_ru == null)
            {
                // Created once per scheduler; later calls reuse it even when a different pair is
                // passed in.
                _ru = PRMReplicationUtil.Instance(servers);
            }

            //check version before performing any action
            DoVersionCheck(servers);

            //setup logon at to distinguish when the webservice last connected
            ReplicationStatusInfo.SetLogonAtStatus(servers, GetCacheMachineUid(servers), DateTime.UtcNow, _ru, Logger);

            //cache machine may not exist in cache machine table at this stage because global replication is not yet completed.
            //make sure global replication is completed before we checked for cache machine existence.
            string machineName = Environment.MachineName;
            Guid cacheMachineUid = Guid.Empty;
            bool globalReplicationCompleted = false;
            using (ObjectContext context = servers.CacheServer.PrmDatabase.GetObjectContext(GetType().ToString(), true))
            {
                globalReplicationCompleted = ReplicationClientRegistration.IsGlobalReplicationDone(context);
                if (globalReplicationCompleted == false)
                {
                    return;
                }
                cacheMachineUid = _ru.GetMachineUid(machineName, context);
            }

            // A missing machine row raises ReplicationConfigurationException, which makes Run
            // terminate.
            if (cacheMachineUid.Equals(Guid.Empty))
            {
                string message = string.Format("Cache machine '{0}' does not exist in '{1}' database, '{2}' server."
                    , machineName, servers.CacheServer.PrmDatabase.Database, servers.CacheServer.Server);
                throw new ReplicationConfigurationException(message);
            }
            ValidateCacheMachineConfiguration(servers, Logger);
        }

        /// <summary>
        /// One call returns the mode, the override phase and the override queue uid; the last two
        /// are written straight into the fields as out arguments. _processState is forced only when
        /// the mode changes: DisableAutoPurge sets None and DisableDownload sets UploadOnly. For
        /// example, switching from DisableDownload back to ReplicateEverything leaves _processState
        /// at UploadOnly, so LoadProcessStatusFromDB does not re-read the stored row.
        /// </summary>
        protected void GetReplicationModeFromMasterServer(PRMServerPairContext servers)
        {
            // Tells DisposeConnection in the finally block whether the channel must be closed. It
            // is set only from a caught exception.
            bool isDisposeAndCloseConnection = false;
            for (int retry = 0; retry < 5; retry++)
            {
                WCFClientChannel<IReplicationUtilities> client = null;
                try
                {
                    ListCacheMachine.ReplicationModes replicationMode = ListCacheMachine.ReplicationModes.ReplicateEverything;

                    client = WCFConnectionCache.GetClient<IReplicationUtilities>(_servers.MasterServer.GetURI);

                    WCFConnectionCache.Invoke<IReplicationUtilities>(
                              service => service.GetReplicationMode(
                                   servers.MasterServer.PrmDatabase,
                                   Environment.MachineName,
                                   out replicationMode,
                                   out _overrideProcessState,
                                   out _overrideProcessStateQueueUid
                                   ),
                              client);
                    // Null means this is the first call. An unchanged mode leaves _processState as
                    // it is.
                    if (_replicationMode == null || (_replicationMode.Value != replicationMode))
                    {
                        _replicationMode = replicationMode;
                        switch (_replicationMode)
                        {
                            case ListCacheMachine.ReplicationModes.DisableAutoPurge:
                                _processState = ReplicationProcessState.None;
                                break;
                            case ListCacheMachine.ReplicationModes.DisableDownload:
                                _processState = ReplicationProcessState.UploadOnly;
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                }
                catch (Exception ex)
                {
                    // Decided before HandleRetry, so the finally block closes the channel
                    // correctly even when the exception is rethrown.
                    isDisposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                    {
                        throw;
                    }
                    continue;
                }
                finally
                {
                    // DisposeConnection returns the value that client should hold afterwards.
                    client = ReplicationUtilities.DisposeConnection(client, ref isDisposeAndCloseConnection);
                }
            }
        }

        /// <summary>
        /// The lookup runs only while the cached uid is still Guid.Empty.
        /// </summary>
        protected Guid GetCacheMachineUid(PRMServerPairContext servers)
        {
            if (_myUid.Equals(Guid.Empty))
            {
                _myUid = ReplicationServiceTask.CacheMachineUid(servers, true);
            }
            return _myUid;
        }

        /// <summary>
        /// Needs a current ServerRuntimeContext and throws ApplicationException without one. It
        /// first turns on SQL change tracking in the cache database when it is off, using the
        /// retention period and excluded-table XML fetched from the master. Then, when the pair's
        /// ReplicationVersionCheck is set, it exchanges assembly and database versions with the
        /// master. It also saves any upgrade XML through the PRMAutoUpgradeXML procedure and starts
        /// an auto-upgrade in the background when that XML is not empty.
        /// </summary>
        protected void DoVersionCheck(PRMServerPairContext servers)
        {
            ServerRuntimeContext srtc = ServerRuntimeContext.CurrentRuntimeContext;
            if (srtc == null)
            {
                throw new ApplicationException("Failed to get server runtime context - required for replication VersionCheck");
            }
            bool isDisposeAndCloseConnection = false;

            // evaluate if we would be okay having enable sql change tracking automatically
            using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
            {
                bool isCacheServer = true;
                string message = string.Empty;
                if (!replicationUtil.IsSqlChangeTrackingEnabled(servers.CacheServer.PrmDatabase, Environment.MachineName, isCacheServer, out message))
                {
                    //try to get excluded table list and retention period from master server
                    int retentionPeriod = 0;
                    string tableToDisableSqlChangeTrackingXML = string.Empty;
                    isDisposeAndCloseConnection = false;

                    // If every attempt fails and HandleRetry still does not rethrow, enabling goes
                    // ahead with a retention period of 0 and an empty exclusion list.
                    for (int retry = 0; retry < 5; retry++)
                    {
                        WCFClientChannel<IReplicationUtilities> client = null;
                        try
                        {
                            client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
                            WCFConnectionCache.Invoke<IReplicationUtilities>(service =>
                                                                             service.LoadSqlChangeTrackingSetting(
                                                                                 servers.MasterServer.PrmDatabase,
                                                                                 Environment.MachineName,
                                                                                 out retentionPeriod,
                                                                                 out tableToDisableSqlChangeTrackingXML),
                                                                             client);
                            break;
                        }
                        catch (Exception ex)
                        {
                            isDisposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                            if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                            {
                                throw;
                            }
                            continue;
                        }
                        finally
                        {
                            client = ReplicationUtilities.DisposeConnection(client, ref isDisposeAndCloseConnection);
                        }
                    }
                    // enable sql change tracking
                    for (int retry = 0; retry < 5; retry++)
                    {
                        try
                        {
                            // Applied locally with whatever values the master returned, in a
                            // separate five-attempt loop.
                            replicationUtil.EnableSqlChangeTrackingWithOverrideSetting(servers.CacheServer.PrmDatabase,
                                                                                    Environment.MachineName, isCacheServer, retentionPeriod,
                                                                                    tableToDisableSqlChangeTrackingXML);
                            break;
                        }
                        catch (Exception ex)
                        {
                            if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                            {
                                throw;
                            }
                        }
                    }
                }
            }

            //evaluate if it's necessary to check Framework.dll and Prm.BusinessObject.dll version
            if (servers.ReplicationVersionCheck)
            {
                isDisposeAndCloseConnection = false;

                for (int retry = 0; retry < 5; retry++)
                {
                    WCFClientChannel<IReplicationUtilities> client = null;

                    try
                    {
                        string UpgradeXML = "";
                        // Upgrade messages go to their own "Replication.Upgrade" logger at Info
                        // level.
                        ILog r = Logging.GetLogger("Replication.Upgrade", Level.Info);

                        try
                        {
                            using (ObjectContext ctx = _servers.CacheServer.PrmDatabase.GetObjectContext("Replication.Upgrade", true))
                            {
                                // Reads the stored upgrade XML with @type 0. Any error here is
                                // logged and swallowed. The as cast turns a non-string result such
                                // as DBNull into null.
                                DbObjectContextCommand cmd = new DbObjectContextCommand("PRMAutoUpgradeXML");
                                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                                cmd.AddParameter("@name", Environment.MachineName);
                                cmd.AddParameter("@upgradexml", UpgradeXML);
                                cmd.AddParameter("@type", 0);
                                UpgradeXML = ctx.ExecuteScalar(cmd) as string;
                            }
                        }
                        catch (Exception rex)
                        {
                            r.Error((rex).Message, rex);
                        }

                        ReplicationVersionCheckException versionException = null;
                        try
                        {
                            client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
                            // Passes true as the cache-server flag together with the local
                            // assembly and database versions. The master may change UpgradeXML
                            // through the ref argument.
                            WCFConnectionCache.Invoke<IReplicationUtilities>(
                              service => service.DoVersionCheck(
                                   servers.MasterServer.PrmDatabase,
                                   Environment.MachineName,
                                   true,
                                   srtc.GetAssemblyVersion("cyviRix.Prm.BusinessObject.dll"),
                                   srtc.GetAssemblyVersion("Framework.dll"),
                                   srtc.GetPRMDBVersion(_servers.CacheServer.PrmDatabase),
                                   ref UpgradeXML
                                   ),
                              client);
                        }
                        catch (ReplicationVersionCheckException ex)
                        {
                            // Keep track of the original exception in case if we need to store the client replication upgrade xml with a new one
                            if (ex.InnerException == null)
                            {
                                // A version exception without an inner exception carries no
                                // upgrade XML, so it goes straight to the outer catch and
                                // HandleRetry.
                                throw;
                            }
                            if (!string.IsNullOrEmpty(ex.Message))
                            {
                                // The outer exception's Message is taken as the new upgrade XML.
                                // The inner ReplicationVersionCheckException is kept and thrown
                                // only after that XML has been saved.
                                UpgradeXML = ex.Message;
                                versionException = ex.InnerException as ReplicationVersionCheckException;
                            }
                            else
                            {
                                // With no message there is no XML to save, so the outer exception
                                // is rethrown as it is.
                                throw;
                            }
                        }

                        try
                        {
                            using (ObjectContext ctx = _servers.CacheServer.PrmDatabase.GetObjectContext("Replication.Upgrade", true))
                            {
                                DbObjectContextCommand cmd = new DbObjectContextCommand("PRMAutoUpgradeXML");
                                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                                cmd.AddParameter("@name", Environment.MachineName);
                                cmd.AddParameter("@upgradexml", UpgradeXML);
                                // @type 2 stores the XML, and the procedure's result replaces
                                // UpgradeXML to decide whether to run the upgrade.
                                cmd.AddParameter("@type", 2);
                                UpgradeXML = ctx.ExecuteScalar(cmd) as string;
                                r.InfoFormat("client UpgradeXML {0}", UpgradeXML);
                            }

                            if (!string.IsNullOrEmpty(UpgradeXML))
                            {
                                // Assembly.LoadFrom with a bare file name resolves against the
                                // process's current directory.
                                Assembly assemblyName = Assembly.LoadFrom("PRMUpdates.dll");
                                Type t = assemblyName.GetType("InstallationManager.PRMUpdates");
                                var method = t.GetMethod("ProcessAutoUpgrade", BindingFlags.Static | BindingFlags.Public);
                                // The upgrade runs on a thread-pool task that is not awaited. The
                                // scheduler carries on, and this method does not see anything the
                                // task throws.
                                Task.Run(() =>
                                {
                                    // ProcessAutoUpgrade is static and receives one string array:
                                    // machine name, cache database name, upgrade XML, log folder
                                    // and service name.
                                    var ar = method.Invoke(null, new object[] { new string[] { Environment.MachineName,
                                        _servers.CacheServer.PrmDatabase.Database, UpgradeXML , Logging.LogFolder, ServerRuntimeContext.CurrentRuntimeContext.ServiceName } });
                                    var result = (ar as Task<(bool, string)>).Result;
                                    bool success = result.Item1;
                                    string message = result.Item2;
                                });
                            }
                        }
                        catch (Exception rex)
                        {
                            // Failures while saving or launching the upgrade are logged and
                            // swallowed, so the version exception below is still thrown.
                            r.Error((rex).Message, rex);
                        }

                        if (versionException != null)
                        {
                            // Thrown inside the outer try, so it goes through HandleRetry like any
                            // other failure in this attempt.
                            throw versionException;
                        }
                        // Terminate the operation anyway after server replication upgrade is kicked off
                        break;
                    }
                    catch (Exception ex)
                    {
                        isDisposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                        if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                        {
                            throw;
                        }
                        continue;
                    }
                    finally
                    {
                        client = ReplicationUtilities.DisposeConnection(client, ref isDisposeAndCloseConnection);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the local cache machine configuration string and asks the master to validate it. A
        /// false result, including the case where every master attempt failed without rethrowing,
        /// is logged and raised as ReplicationConfigurationException. Run treats that exception as
        /// a reason to terminate.
        /// </summary>
        protected void ValidateCacheMachineConfiguration(PRMServerPairContext servers, ILog logger)
        {
            string cacheMachineConfig = string.Empty;
            for (int retry = 0; retry < 5; retry++)
            {
                try
                {
                    using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
                    {
                        cacheMachineConfig = replicationUtil.LoadCacheMachineConfiguration(servers.CacheServer.PrmDatabase, Environment.MachineName, GetCacheMachineUid(_servers));
                    }
                }
                catch (Exception ex)
                {
                    if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                    {
                        throw;
                    }
                    continue;
                }
                break;
            }

            string errorMsg = string.Empty;
            bool isValid = false;
            bool isDisposeAndCloseConnection = false;

            for (int retry = 0; retry < 5; retry++)
            {
                WCFClientChannel<IReplicationUtilities> client = null;

                try
                {
                    client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
                    isValid = WCFConnectionCache.Invoke<IReplicationUtilities, bool>(
                              service => service.ValidateCacheMachineConfig(
                                   servers.MasterServer.PrmDatabase,
                                   Environment.MachineName,
                                   cacheMachineConfig,
                                   out errorMsg
                                   ),
                              client);
                    break;
                }
                catch (Exception ex)
                {
                    isDisposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                    {
                        throw;
                    }
                    continue;
                }
                finally
                {
                    client = ReplicationUtilities.DisposeConnection(client, ref isDisposeAndCloseConnection);
                }
            }

            if (!isValid)
            {
                Logging.LogError(logger, "Replication Scheduler task failed to start because replication configuration errors: " + errorMsg);
                throw new ReplicationConfigurationException(errorMsg);
            }
        }

        /// <summary>
        /// Always refreshes the mode and override from the master first. The stored row is read
        /// only when _processState is null, or when it is None and the mode is ReplicateEverything.
        /// A missing Replication.ProcessStatus row for the machine uid is created with UploadOnly,
        /// so a new machine starts with the upload phase.
        /// </summary>
        protected void LoadProcessStatusFromDB(Guid cacheMachineUid, ILog logger)
        {
            GetReplicationModeFromMasterServer(_servers);
            if (_processState == null || (_processState != null && _processState.Equals(ReplicationProcessState.None) && _replicationMode != null && _replicationMode.Equals(ListCacheMachine.ReplicationModes.ReplicateEverything)))
            {
                for (int retry = 0; retry < 5; retry++)
                {
                    try
                    {
                        using (ObjectContext context = _servers.CacheServer.PrmDatabase.GetObjectContext(GetType().ToString(), true))
                        {
                            using (new ObjectContextUnloadType(context, typeof(ReplicationSettings)))
                            {
                                ReplicationSettingsFactory replicationSettingsFactory = new ReplicationSettingsFactory(context);
                                DynamicQualifier q = new DynamicQualifier();
                                q.AppendCondition("Name", "Replication.ProcessStatus");
                                q.AppendCondition("GuidValue", cacheMachineUid.ToString());
                                FetchSpecification fetchSpecification = new FetchSpecification(replicationSettingsFactory.EntityMap);
                                // Only the first matching row is used; any further rows with the
                                // same name and uid are ignored.
                                fetchSpecification.FetchLimit = 1;
                                fetchSpecification.Qualifier = q.Qualifer;
                                ReplicationSettings replicationSettings = replicationSettingsFactory.FindFirst(fetchSpecification);
                                if (replicationSettings == null)
                                {
                                    replicationSettings = replicationSettingsFactory.CreateObject();
                                    replicationSettings.Name = "Replication.ProcessStatus";
                                    replicationSettings.GuidValue = cacheMachineUid;
                                    replicationSettings.IntegerValue = (int)ReplicationProcessState.UploadOnly;
                                    context.SaveChanges(true, 3636, null, null);
                                }
                                // Taken from either the existing row or the row just created, and
                                // cast straight to the enum.
                                _processState = (ReplicationProcessState)replicationSettings.IntegerValue;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // HandleRetry is evaluated first, so it runs even for
                        // NotAuthenticatedException, which is then always logged and rethrown
                        // rather than retried.
                        if (!ReplicationExceptionUtil.HandleRetry(ex, retry) || PRMReplicationUtil.IsExceptionOfType(ex, typeof(NotAuthenticatedException)))
                        {
                            string s = string.Empty;
                            LogReplicationException(false, ex, ref s);
                            throw;
                        }
                        continue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Writes only when the mode is ReplicateEverything and no override is active; otherwise
        /// neither memory nor the database changes. Memory is updated before the database write, so
        /// a write that fails for good leaves _processState ahead of the stored row. A missing row
        /// is created.
        /// </summary>
        protected void UpdateProcessStatusFromDB(Guid cacheMachineUid, ReplicationProcessState processState)
        {
            // A null mode fails this comparison, so nothing is written before the mode has been
            // fetched.
            if (ListCacheMachine.ReplicationModes.ReplicateEverything.Equals(_replicationMode) && _overrideProcessState == null)
            {
                _processState = processState;
                for (int retry = 0; retry < 5; retry++)
                {
                    try
                    {
                        using (ObjectContext context = _servers.CacheServer.PrmDatabase.GetObjectContext(GetType().ToString(), true))
                        {
                            ReplicationSettingsFactory replicationSettingsFactory = new ReplicationSettingsFactory(context);
                            DynamicQualifier q = new DynamicQualifier();
                            q.AppendCondition("Name", "Replication.ProcessStatus");
                            q.AppendCondition("GuidValue", cacheMachineUid.ToString());
                            FetchSpecification fetchSpecification = new FetchSpecification(replicationSettingsFactory.EntityMap);
                            fetchSpecification.FetchLimit = 1;
                            fetchSpecification.Qualifier = q.Qualifer;
                            ReplicationSettings replicationSettings = replicationSettingsFactory.FindFirst(fetchSpecification);
                            if (replicationSettings == null)
                            {
                                replicationSettings = replicationSettingsFactory.CreateObject();
                                replicationSettings.Name = "Replication.ProcessStatus";
                                replicationSettings.GuidValue = cacheMachineUid;
                            }
                            replicationSettings.IntegerValue = (int)processState;
                            context.SaveChanges(true, 3636, null, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (!ReplicationExceptionUtil.HandleRetry(ex, retry) || PRMReplicationUtil.IsExceptionOfType(ex, typeof(NotAuthenticatedException)))
                        {
                            string s = string.Empty;
                            LogReplicationException(false, ex, ref s);
                            throw;
                        }
                        continue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Exits at once when terminating. It also exits when the machine row is missing or has
        /// ReplicateEverything explicitly false; a database null there counts as allowed. While
        /// global replication is incomplete, if STS reconfiguration info exists locally and
        /// validates, it asks the master to delete that info. EndpointNotFoundException is rethrown
        /// at once; other errors follow the auth-retry and HandleRetry rules.
        /// </summary>
        protected void ValidateSTSConfig()
        {
            bool isDisposeAndCloseConnection = false;
            for (int retry = 0; retry < 5; retry++)
            {
                WCFClientChannel<IReplicationUtilities> client = null;
                try
                {
                    if (ReplicationSchedulerState.terminate == _state)
                    {
                        break;
                    }
                    // Logs in again on every attempt, which also makes sure _ru exists before
                    // GetCacheMachine uses it.
                    HandleLoginAndRegister(_servers);
                    Guid myUid = GetCacheMachineUid(_servers);

                    ViewListCacheMachine viewListCacheMachine = _ru.GetCacheMachine(_servers.CacheServer.PrmDatabase, myUid);
                    if (viewListCacheMachine == null || (!viewListCacheMachine.IsDBNullValue("ReplicateEverything") && !viewListCacheMachine.ReplicateEverything)) // note we didn't check against ReplicationMode because we still want this routine to be executed for *allow setup files* mode (which we aren't using right now)
                    {
                        break;
                    }

                    bool isValid = false;

                    using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
                    {
                        if (!replicationUtil.IsGlobalReplicationComplete(_servers.CacheServer.PrmDatabase, Environment.MachineName, myUid) && replicationUtil.HasSTSReconfigInfo(_servers.CacheServer.PrmDatabase, Environment.MachineName, myUid))
                        {
                            isValid = replicationUtil.ValidateSTSCacheMachineConfig(_servers.CacheServer.PrmDatabase, Environment.MachineName, myUid);
                        }
                    }

                    // Stays false unless both local checks above passed, so the master is
                    // contacted only in that case.
                    if (isValid)
                    {
                        client = WCFConnectionCache.GetClient<IReplicationUtilities>(_servers.MasterServer.GetURI);
                        WCFConnectionCache.Invoke<IReplicationUtilities>(service =>
                        service.DeleteSTSReconfigInfo(
                            _servers.MasterServer.PrmDatabase,
                            Environment.MachineName,
                            myUid),
                        client);
                    }
                    break;
                }
                catch (Exception ex)
                {
                    isDisposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    if (PRMReplicationUtil.IsExceptionOfType(ex, typeof(EndpointNotFoundException)))
                    {
                        throw;
                    }
                    if ((retry < 4) && PRMReplicationUtil.IsExceptionOfType(ex, typeof(NotAuthenticatedException)))
                    {
                        continue;
                    }
                    if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                    {
                        throw;
                    }
                    continue;
                }
                finally
                {
                    client = ReplicationUtilities.DisposeConnection(client, ref isDisposeAndCloseConnection);
                }
            }
        }

        /// <summary>
        /// Leaves the loop without doing anything when terminating, when the machine row is
        /// missing, when the machine is not a cache server, when global replication is incomplete,
        /// or when STS reconfiguration info is present. Otherwise it runs the upload migration step
        /// and then the download step. Errors follow the same rules as the phase loops: endpoint
        /// errors are rethrown, auth errors are retried quickly, and anything else goes through
        /// HandleRetry.
        /// </summary>
        protected void ProcessCriticalItem()
        {
            for (int retry = 0; retry < 5; retry++)
            {
                try
                {
                    if (ReplicationSchedulerState.terminate == _state)
                    {
                        break;
                    }
                    HandleLoginAndRegister(_servers);
                    Guid myUid = GetCacheMachineUid(_servers);

                    ViewListCacheMachine viewListCacheMachine = _ru.GetCacheMachine(_servers.CacheServer.PrmDatabase, myUid);
                    if (viewListCacheMachine == null)
                    {
                        break;
                    }

                    using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
                    {
                        if (!replicationUtil.IsCacheServer(_servers.CacheServer.PrmDatabase, Environment.MachineName, myUid) || !replicationUtil.IsGlobalReplicationComplete(_servers.CacheServer.PrmDatabase, Environment.MachineName, myUid) || replicationUtil.HasSTSReconfigInfo(_servers.CacheServer.PrmDatabase, Environment.MachineName, myUid))
                        {
                            break;
                        }
                    }

                    // The upload step runs before the download step.
                    ProcessMigrationItem_Upload(myUid);
                    ProcessMigrationItem_Download(myUid);
                }
                catch (Exception ex)
                {
                    if (PRMReplicationUtil.IsExceptionOfType(ex, typeof(EndpointNotFoundException)))
                    {
                        throw;
                    }
                    if ((retry < 4) && PRMReplicationUtil.IsExceptionOfType(ex, typeof(NotAuthenticatedException)))
                    {
                        continue;
                    }
                    if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                    {
                        throw;
                    }
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Loads this machine's migration XML by a direct ReplicationUtilities call on the master's
        /// database object, without WCF or retries. Exceptions reach the caller's retry loop.
        /// </summary>
        protected void ProcessMigrationItem_Upload(Guid cacheMachineUid)
        {
            string migrationXML = string.Empty;

            using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
            {
                migrationXML = replicationUtil.LoadMigrationXml(_servers.MasterServer.PrmDatabase, Environment.MachineName, cacheMachineUid);
            }
        }

        /// <summary>
        /// Needs a current ServerRuntimeContext. On one WCF client it first sends the version check
        /// with the cache-server flag false, then loads the migration XML; a failure in either step
        /// retries both, up to five times.
        /// </summary>
        protected void ProcessMigrationItem_Download(Guid cacheMachineUid)
        {
            string migrationXML = string.Empty;
            ServerRuntimeContext srtc = ServerRuntimeContext.CurrentRuntimeContext;
            if (srtc == null)
            {
                throw new ApplicationException("Failed to get server runtime context - required for replication VersionCheck");
            }
            bool isDisposeAndCloseConnection = false;

            for (int retry = 0; retry < 5; retry++)
            {
                WCFClientChannel<IReplicationUtilities> client = null;

                try
                {
                    client = WCFConnectionCache.GetClient<IReplicationUtilities>(_servers.MasterServer.GetURI);
                    string UpgradeXML = "";

                    WCFConnectionCache.Invoke<IReplicationUtilities>(
                      service => service.DoVersionCheck(
                           _servers.MasterServer.PrmDatabase,
                           Environment.MachineName,
                           false,       //we should never go here during upload since it's selects only server-specific data in versiontrack table
                           srtc.GetAssemblyVersion("cyviRix.Prm.BusinessObject.dll"),
                           srtc.GetAssemblyVersion("Framework.dll"),
                           srtc.GetPRMDBVersion(_servers.CacheServer.PrmDatabase),
                           ref UpgradeXML
                           ),
                      client);

                    migrationXML = WCFConnectionCache.Invoke<IReplicationUtilities, string>(service => service.LoadMigrationXml(_servers.MasterServer.PrmDatabase, Environment.MachineName, cacheMachineUid), client);
                    break;
                }
                catch (Exception ex)
                {
                    isDisposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                    {
                        throw;
                    }
                    continue;
                }
                finally
                {
                    client = ReplicationUtilities.DisposeConnection(client, ref isDisposeAndCloseConnection);
                }
            }
        }

        /// <summary>
        /// Does nothing for upload, or unless the machine is a cache server, global replication is
        /// complete and no STS reconfiguration info exists. It then asks the master for merge items
        /// again and again, applying each batch table by table, until a reply does not start with
        /// "&lt;root&gt;". There is no retry loop here, so exceptions reach the download phase's
        /// retry.
        /// </summary>
        protected void ProcessMergeItem(Guid cacheMachineUid, bool isUpload, bool skipCreateConflictMessage, DateTime processStartupDateTime, Dictionary<string, long> processStartupSyncVersions)
        {
            if (isUpload)
            {
                return;
            }

            bool isCacheServer = false;
            bool isGlobalReplicationComplete = false;
            bool hasSTSReconfigInfo = true;
            using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
            {
                isCacheServer = replicationUtil.IsCacheServer(_servers.CacheServer.PrmDatabase, Environment.MachineName, cacheMachineUid);
                isGlobalReplicationComplete = replicationUtil.IsGlobalReplicationComplete(_servers.CacheServer.PrmDatabase, Environment.MachineName, cacheMachineUid);
                hasSTSReconfigInfo = replicationUtil.HasSTSReconfigInfo(_servers.CacheServer.PrmDatabase, Environment.MachineName, cacheMachineUid);
            }

            if (!isCacheServer || !isGlobalReplicationComplete || hasSTSReconfigInfo)
            {
                return;
            }

            bool hasMergeItem = false;
            do
            {
                string mergeItemXML = WCFConnectionCache.Invoke<IReplicationUtilities, string>(service =>
                                                                                              service.LoadMergeItemXml(
                                                                                                  _servers.MasterServer.PrmDatabase,
                                                                                                  Environment.MachineName,
                                                                                                  cacheMachineUid,
                                                                                                  "", System.Guid.Empty), _servers.MasterServer.GetURI);

                // Null, empty or any other reply not starting with "<root>" ends the loop.
                hasMergeItem = !string.IsNullOrEmpty(mergeItemXML) && mergeItemXML.StartsWith("<root>");

                if (hasMergeItem)
                {
                    XmlDocument doc = new XmlDocument();
                    try
                    {
                        doc.LoadXml(mergeItemXML);

                        //split into different tables
                        var mergeItems = doc.SelectNodes("root/object")
                                           .OfType<XmlElement>()
                                           .GroupBy(s => s.GetAttribute("tableName"));
                        // Groups root/object elements by their tableName attribute. For example,
                        // two objects for table A and one for B give two groups, applied
                        // separately.
                        if (mergeItems != null && mergeItems.Count() > 0)
                        {
                            foreach (var entry in mergeItems)
                            {
                                var tableName = entry.Key;
                                // Each element is put on its own line with two leading tabs and a
                                // CRLF. Groups are never empty, so Aggregate always has a first
                                // element.
                                var tableMergeItems = entry.Select(s => "\t\t" + s.OuterXml + "\r\n")
                                                           .Aggregate((current, next) => current + next);
                                // Wraps one table's items as root, then MergeItem, then the items.
                                // The result has the same shape for every table, so
                                // ApplyDeleteOrMerge is called once per table.
                                tableMergeItems = string.Format("<{0}>\r\n\t<{1}>{2}\t</{1}>\r\n</{0}>", "root",
                                                                "MergeItem", tableMergeItems);
                                using (ReplicationCacheTables replicationTables = new ReplicationCacheTables())
                                {
                                    replicationTables.ProcessStartDateTime = processStartupDateTime;
                                    replicationTables.ProcessSyncReceivedAnchors = processStartupSyncVersions;
                                    replicationTables.SkipCreateConflictMessage = skipCreateConflictMessage;
                                    replicationTables.SyncTableEvent += new EventHandler<ReplicationSyncTableEventArgs>(replicationTables.SaveData);
                                    try
                                    {
                                        // ProcessStartDateTime was set just above from a non-null
                                        // DateTime, so reading .Value here is safe.
                                        replicationTables.ApplyDeleteOrMerge(_servers, cacheMachineUid, isUpload,
                                                                             tableName, tableMergeItems,
                                                                             _ru.FirstInstallDate,
                                                                             replicationTables.ProcessStartDateTime.Value,
                                                                             true, 0, 0);
                                    }
                                    finally
                                    {
                                        replicationTables.SyncTableEvent -= new EventHandler<ReplicationSyncTableEventArgs>(replicationTables.SaveData);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        doc = null;
                    }
                }
            }
            while (hasMergeItem);
        }

        /// <summary>
        /// Upload start-up info is deleted from the local cache database, and download start-up
        /// info is deleted on the master through WCF; five attempts either way.
        /// </summary>
        protected void DeleteProcessStartUpInfo(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, ILog logger)
        {
            bool isDisposeAndCloseConnection = false;
            for (int retry = 0; retry < 5; retry++)
            {
                WCFClientChannel<IReplicationUtilities> client = null;
                try
                {
                    if (isUpload)
                    {
                        using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
                        {
                            replicationUtil.DeleteProcessStartUpInfo(servers.CacheServer.PrmDatabase, Environment.MachineName);
                        }
                    }
                    else
                    {
                        client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
                        WCFConnectionCache.Invoke<IReplicationUtilities>(service => service.DeleteProcessStartUpInfo(servers.MasterServer.PrmDatabase, Environment.MachineName), client);
                    }
                    break;
                }
                catch (Exception ex)
                {
                    isDisposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                    {
                        throw;
                    }
                    continue;
                }
                finally
                {
                    client = ReplicationUtilities.DisposeConnection(client, ref isDisposeAndCloseConnection);
                }
            }
        }

        /// <summary>
        /// Tries the master up to five times. Every exception is logged and retried without
        /// HandleRetry and never rethrown. When no non-negative value comes back, the default is 30
        /// seconds, replaced by the machine's TriggerReplicationSeconds, or failing that by the
        /// practice settings value. For example, if the master is unreachable, the machine value is
        /// null and the practice setting is 120, the result is 120; with no rows at all it is 30.
        /// </summary>
        protected int GetReplicationInterval(PRMServerPairContext servers, Guid cacheMachineUid, ILog logger)
        {
            bool found = false;
            int replicationSchedulingTimer = -1;
            bool isDisposeAndCloseConnection = false;
            for (int retry = 0; retry < 5; retry++)
            {
                WCFClientChannel<IReplicationUtilities> client = null;
                try
                {
                    client = WCFConnectionCache.GetClient<IReplicationUtilities>(_servers.MasterServer.GetURI);
                    found = WCFConnectionCache.Invoke<IReplicationUtilities, bool>(service => service.GetReplicationInterval(_servers.MasterServer.PrmDatabase, Environment.MachineName, out replicationSchedulingTimer), client);
                    break;
                }
                catch (Exception ex)
                {
                    isDisposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    // Clears any partial out value so that a failed attempt cannot count as found.
                    found = false;
                    replicationSchedulingTimer = -1;
                    Logging.LogError(logger, string.Format("Error occurs in {0}.", GetType().ToString()), ex);
                    continue;
                }
                finally
                {
                    client = ReplicationUtilities.DisposeConnection(client, ref isDisposeAndCloseConnection);
                }
            }

            if (!found || replicationSchedulingTimer < 0)
            {
                replicationSchedulingTimer = 30;
                found = true;

                using (ObjectContext context = servers.CacheServer.PrmDatabase.GetObjectContext(GetType().ToString(), true))
                {
                    using (new ObjectContextUnloadType(context, typeof(PracticeSettings), typeof(ViewListCacheMachine), typeof(ListCacheMachine)))
                    {
                        DynamicQualifier q = new DynamicQualifier();
                        q.AppendCondition("CacheMachineUid", DynamicQualifier.ComparisonType.EQUAL, cacheMachineUid);
                        ViewListCacheMachineFactory viewListCacheMachineFactory = new ViewListCacheMachineFactory(context);
                        FetchSpecification fetchSpecification = new FetchSpecification(viewListCacheMachineFactory.EntityMap);
                        fetchSpecification.FetchLimit = 1;
                        fetchSpecification.Qualifier = q.Qualifer;
                        ViewListCacheMachine viewListCacheMachine = viewListCacheMachineFactory.FindFirst(fetchSpecification);
                        if (viewListCacheMachine == null || viewListCacheMachine.IsDBNullValue("TriggerReplicationSeconds"))
                        {
                            PracticeSettingsFactory practiceSettingsFactory = new PracticeSettingsFactory(context);
                            // Uses the first practice settings row whose uid is not null.
                            PracticeSettings practiceSettings = practiceSettingsFactory.FindFirst("PracticeSettingsUid != null");
                            if (practiceSettings != null && !practiceSettings.IsDBNullValue("TriggerReplicationSeconds"))
                            {
                                replicationSchedulingTimer = practiceSettings.TriggerReplicationSeconds;
                            }
                        }
                        else
                        {
                            replicationSchedulingTimer = viewListCacheMachine.TriggerReplicationSeconds;
                        }
                    }
                }
            }
            // A value of zero or below from the settings makes Run skip its wait and start the
            // next pass at once.
            return replicationSchedulingTimer;
        }

        /// <summary>
        /// Does nothing for upload. Fetches the machine uid and cache machine XML from the master,
        /// then saves the XML locally. An empty uid, which also results when every master attempt
        /// fails without rethrowing, raises ReplicationConfigurationException and so ends Run.
        /// </summary>
        protected void UpdateCacheMachine(PRMServerPairContext servers, Guid cacheMachine, bool isUpload, ILog logger)
        {
            if (isUpload)
            {
                return;
            }

            Guid cacheMachineUid = Guid.Empty;
            string cacheMachineXML = string.Empty;
            bool isDisposeAndCloseConnection = false;
            for (int retry = 0; retry < 5; retry++)
            {
                // Reset on every attempt so that out values from a failed attempt do not count as
                // success.
                cacheMachineUid = Guid.Empty;
                cacheMachineXML = string.Empty;
                WCFClientChannel<IReplicationUtilities> client = null;
                try
                {
                    client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
                    //this is the first step in the sync cycle so we assume it is syncing the PRMCacheDb and not one of the individual dbs
                    WCFConnectionCache.Invoke<IReplicationUtilities>(service => service.GetCacheMachineXML(servers.MasterServer.PrmDatabase, Environment.MachineName, out cacheMachineUid, out cacheMachineXML), client);
                    break;
                }
                catch (Exception ex)
                {
                    isDisposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                    {
                        throw;
                    }
                    continue;
                }
                finally
                {
                    client = ReplicationUtilities.DisposeConnection(client, ref isDisposeAndCloseConnection);
                }
            }

            if (cacheMachineUid.Equals(Guid.Empty))
            {
                throw new ReplicationConfigurationException(string.Format("Replication cannot be performed because the master server’s configuration no longer matches the local configuration.\r\nURL={0}.", Environment.MachineName));
            }

            for (int retry = 0; retry < 5; retry++)
            {
                try
                {
                    using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
                    {
                        // Saved through a separate five-attempt loop; if HandleRetry keeps
                        // allowing retries, the loop can end without the XML having been stored.
                        replicationUtil.SaveCacheMachineXML(servers.CacheServer.PrmDatabase, Environment.MachineName, isUpload, cacheMachineXML);
                    }
                    break;
                }
                catch (Exception ex)
                {
                    if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Starts from default values and retries the whole fetch up to five times. Upload reads
        /// the start time and anchors from the local cache database, download reads them from the
        /// master, and the conflict-message setting always comes from the master. If retries run
        /// out without rethrowing, the defaults may still be in place.
        /// </summary>
        protected void GetProcessStartUpInfo(bool isUpload, out bool skipCreateConflictMessage, out DateTime processStartupDateTime, out Dictionary<string, long> processStartupSyncVersions)
        {
            skipCreateConflictMessage = false;
            processStartupDateTime = DateTime.UtcNow;
            processStartupSyncVersions = null;
            for (int retry = 0; retry < 5; retry++)
            {
                try
                {
                    if (isUpload)
                    {
                        using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
                        {
                            replicationUtil.GetProcessStartUpInfo(_servers.CacheServer.PrmDatabase, Environment.MachineName, isUpload, out processStartupDateTime, out processStartupSyncVersions);
                        }
                    }
                    else
                    {
                        GetProcessStartUpInfoFromMasterServer(out processStartupDateTime, out processStartupSyncVersions);
                    }

                    GetCreateConflictMessageSettingFromMasterServer(out skipCreateConflictMessage);
                }
                catch (Exception ex)
                {
                    if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                    {
                        throw;
                    }
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// An override phase wins, then the stored phase, and finally None. None matches none of
        /// the phase checks in StartupReplication, so a cycle with None runs no phase.
        /// </summary>
        protected ReplicationProcessState ProcessState
        {
            get
            {
                if (_overrideProcessState != null)
                {
                    return _overrideProcessState.Value;
                }
                if (_processState != null)
                {
                    return _processState.Value;
                }
                return ReplicationProcessState.None;
            }
        }

        /// <summary>
        /// No-op without a queue uid. The field is not cleared here; the next
        /// GetReplicationModeFromMasterServer call replaces it.
        /// </summary>
        protected void DeleteOverrideProcessStateQueue()
        {
            if (_overrideProcessStateQueueUid == null)
            {
                return;
            }
            bool isDisposeAndCloseConnection = false;
            for (int retry = 0; retry < 5; retry++)
            {
                WCFClientChannel<IReplicationUtilities> client = null;
                try
                {
                    client = WCFConnectionCache.GetClient<IReplicationUtilities>(_servers.MasterServer.GetURI);
                    WCFConnectionCache.Invoke<IReplicationUtilities>(service => service.DeleteOverrideProcessStateQueue(_servers.MasterServer.PrmDatabase, Environment.MachineName, _overrideProcessStateQueueUid.Value), client);
                    break;
                }
                catch (Exception ex)
                {
                    isDisposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    if (!ReplicationExceptionUtil.HandleRetry(ex, retry))
                    {
                        throw;
                    }
                    continue;
                }
                finally
                {
                    client = ReplicationUtilities.DisposeConnection(client, ref isDisposeAndCloseConnection);
                }
            }
        }
        #endregion

        #region Maintenance task start and stop
        /// <summary>
        /// Acts only while _state is start. It passes the cache machine uid as the first argument
        /// and the server pair as the only context. No "StartDownload" argument is added, so an
        /// existing healthy maintenance task is left as it is.
        /// </summary>
        protected void ConfigureMaintenanceTask()
        {
            if (_state == ReplicationSchedulerState.start)
            {
                Guid cacheMachineUid = GetCacheMachineUid(_servers);
                object[] parameters = null;
                IContext[] contexts = null;
                try
                {
                    parameters = new object[] { cacheMachineUid };
                    contexts = new IContext[] { _servers };
                    StartDownloadTask(contexts, parameters, Logger);
                }
                finally
                {
                    parameters = null;
                    contexts = null;
                }
            }
        }

        /// <summary>
        /// Finds tasks by type only, so ReplicationMaintenanceTask instances started for other
        /// server pairs are cancelled as well. AutoDispose is set before each Cancel. Errors are
        /// logged and swallowed, so the caller's shutdown or rethrow still goes ahead.
        /// </summary>
        protected void TerminateMaintenanceTask()
        {
            ServiceTaskManager serviceTaskManager = null;
            AsyncTask[] asyncTask = null;
            AsyncTask task = null;

            try
            {
                serviceTaskManager = new ServiceTaskManager();
                asyncTask = ServiceTaskManager.GetAsyncTask(typeof(ReplicationMaintenanceTask));
                if (asyncTask != null && asyncTask.Count() > 0)
                {
                    for (int indx = 0; indx < asyncTask.Count(); indx++)
                    {
                        task = asyncTask.ElementAt(indx);
                        if (task != null)
                        {
                            task.AutoDispose = true;
                            serviceTaskManager.Cancel(task.ID);
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                Logging.LogError(Logger, "Error occurs in TerminateMaintenanceTask", ex);
            }
            finally
            {
                task = null;
                asyncTask = null;
                serviceTaskManager = null;
            }
            return;
        }
        #endregion

        #region Process startup info from master server
        /// <summary>
        /// Makes a single attempt with no retry; GetProcessStartUpInfo retries around it. The out
        /// values are assigned only once the call has succeeded.
        /// </summary>
        protected void GetProcessStartUpInfoFromMasterServer(out DateTime processStartupDateTime, out Dictionary<string, long> processStartupSyncVersions)
        {
            DateTime startupDateTime = DateTime.UtcNow;
            Dictionary<string, long> startupSyncVersions = null;

            bool isDisposeAndCloseConnection = false;
            WCFClientChannel<IReplicationUtilities> client = null;
            try
            {
                client = WCFConnectionCache.GetClient<IReplicationUtilities>(_servers.MasterServer.GetURI);
                WCFConnectionCache.Invoke<IReplicationUtilities>(service => service.GetProcessStartUpInfo(
                    _servers.MasterServer.PrmDatabase,
                    Environment.MachineName,
                    true, //we assume invoking this method is download only
                    out startupDateTime,
                    out startupSyncVersions), client);
            }
            catch (Exception ex)
            {
                // Decided before rethrowing, so the finally block closes the channel when the
                // failure calls for it.
                isDisposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                throw;
            }
            finally
            {
                client = ReplicationUtilities.DisposeConnection(client, ref isDisposeAndCloseConnection);
            }

            processStartupDateTime = startupDateTime;
            processStartupSyncVersions = startupSyncVersions;
        }

        /// <summary>
        /// Makes a single master call whose out flag becomes skipCreateConflictMessage. It is
        /// assigned only on success, and errors go to the caller's retry loop.
        /// </summary>
        protected void GetCreateConflictMessageSettingFromMasterServer(out bool skipCreateConflictMessage)
        {
            bool createConflictMessageSetting = false;
            bool isDisposeAndCloseConnection = false;

            WCFClientChannel<IReplicationUtilities> client = null;
            try
            {
                client = WCFConnectionCache.GetClient<IReplicationUtilities>(_servers.MasterServer.GetURI);
                WCFConnectionCache.Invoke<IReplicationUtilities, bool>(service =>
                                                                       service.GetCreateConflictMessageSetting(
                                                                           _servers.MasterServer.PrmDatabase,
                                                                           Environment.MachineName,
                                                                           out createConflictMessageSetting), client);
            }
            catch (Exception ex)
            {
                isDisposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                throw;
            }
            finally
            {
                client = ReplicationUtilities.DisposeConnection(client, ref isDisposeAndCloseConnection);
            }

            skipCreateConflictMessage = createConflictMessageSetting;
        }
        #endregion
    }
}
