/*
 * Replicates queued table changes between a cache database and a master database, in either
 * direction, for one cache machine. The public queue-driven GetChanges first calls Init, which
 * picks the source database, builds the queue and loads the lock objects. It then pulls jobs one
 * at a time through LoadJobs: locally from the cache for uploads, over WCF from the master for
 * downloads. Each job is recorded as in progress, any delete or merge XML is applied, and the
 * table is passed to the change retriever. SaveData commits each gathered batch and records the
 * queue outcome. Once the queue is empty, locks are released and initial download replication is
 * marked complete. Most database and service calls are retried up to five times through
 * ReplicationExceptionUtil.HandleRetry.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Xml;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Net;
using cyviRix.Framework.Service;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Replication;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using Neo.Core.Util;
using Neo.Database;
using ApplicationServer.Interfaces;
using System.Text.RegularExpressions;


namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// Moves cache-table changes on top of ReplicationDataRetriever. It holds the source database
    /// context and the lock-object set for the current run. Init rebuilds both, and Dispose
    /// releases them.
    /// </summary>
    public class ReplicationCacheTables : ReplicationDataRetriever, IDisposable
    {
        /// <summary>
        /// Source database chosen by Init: the cache server's PRM database for uploads and the
        /// master's for downloads. It is passed to GetProcessSyncVersion and to the per-table Init.
        /// </summary>
        protected IDBContext _dbContext = null;
        /// <summary>
        /// Lock records loaded from the cache database in Init. New locks for each batch are added
        /// through the LockObjectXML override, and UnlockObject releases them after the queue is
        /// drained.
        /// </summary>
        protected LockObjectInfos _lockObjects = null;
        public ReplicationCacheTables() { }


        #region Public APIs
        /// <summary>
        /// Drains the upload or download queue for one cache machine. Each pass of the outer loop
        /// handles one queue item, and the inner loop gives that item up to five attempts whenever
        /// HandleRetry allows. The outer loop stops only when LoadJobs reports no more work, so
        /// UnlockObject and UpdateInitialReplicationStatus run only after an empty queue. Init is
        /// called with initRQ true first because it creates the queue and loads the locks that the
        /// later steps read.
        /// </summary>
        public void GetChanges(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, ILog logger, IContext[] context = null)
        {
            Init(servers, cacheMachineUid, isUpload, true, logger);

            // Controls the do-while. It is assigned only inside a successful attempt, so an
            // attempt that throws leaves the value from the previous job.
            bool moreChanges = false;
            do
            {
                string tableName;
                ReplicationQueueAction jobAction;
                Guid uid;
                bool syncInitialized;
                DateTime lastSyncDate, lastExternalSyncDate;
                long lastSyncReceivedAnchor;
                object lastCopiedObject;
                long? lastCopiedObjectSyncReceivedAnchor;
                DateTime? lastCopiedObjectModifiedDate;
                string objectDetailXML, deleteOrMergeXML;

                // Declared outside the for loop so the number of attempts used can be passed to
                // ThrowIfExceptionSet afterwards.
                int retryCnt = 0;
                Exception theException = null;
                for (; retryCnt < 5; retryCnt++)
                {
                    try
                    {
                        // Cleared at the start of each attempt, so a success after a retried
                        // failure leaves nothing for ThrowIfExceptionSet to raise.
                        theException = null;
                        moreChanges = GetChanges(cacheMachineUid, isUpload, out tableName, out jobAction, out uid, out lastCopiedObject, out lastCopiedObjectSyncReceivedAnchor, out lastCopiedObjectModifiedDate, out syncInitialized, out lastSyncDate, out lastExternalSyncDate, out lastSyncReceivedAnchor, out objectDetailXML, out deleteOrMergeXML);

                        // No pending item: the break leaves the retry loop with moreChanges false,
                        // which also ends the outer do-while.
                        if (!moreChanges)
                        {
                            break;
                        }

                        // These three names mark process-start entries rather than tables. Such a
                        // job is aborted with ReplicationOverrideProcessStartException, which
                        // reaches the catch below and propagates unless HandleRetry chooses to
                        // retry it.
                        if ((tableName.Equals("Start Upload Process") || tableName.Equals("Start Download Process") || tableName.Equals("Start Patient Purge Process")))
                        {
                            throw new ReplicationOverrideProcessStartException(tableName);
                        }

                        // Set before any work on the job, so a failure later in this job carries
                        // the table, resume object, sync date, machine and direction.
                        ErrorMessage = string.Format("Exception occurs in GetChanges: [TableName={0}, Last copied object:{1}, last sync date={2} CacheMachineUid={3}, Upload={4}", tableName, lastCopiedObject, lastSyncDate, cacheMachineUid, isUpload);
                        Logging.LogMessage(logger, "GetChanges for table + " + tableName + " on uid=" + uid.ToString(), null);
                        // Refreshed for each job's table, because RecordChangesComplete below
                        // reads ProcessSyncReceivedAnchor.Value and would throw if it held no
                        // value.
                        this.ProcessSyncReceivedAnchor = this.GetProcessSyncVersion(this._dbContext, tableName);

                        // An invalid last-copied value is replaced with Guid.Empty before the
                        // check. The three resume properties are then either all set from the job
                        // or all cleared together, so the resume point never mixes values from
                        // different sources.
                        lastCopiedObject = IsObjectValid(lastCopiedObject) ? lastCopiedObject : Guid.Empty;
                        if (IsObjectValid(lastCopiedObject))
                        {
                            LastCopiedObject = lastCopiedObject;
                            LastCopiedObjectSyncReceivedAnchor = lastCopiedObjectSyncReceivedAnchor;
                            LastCopiedObjectModifiedDate = lastCopiedObjectModifiedDate;
                        }
                        else
                        {
                            LastCopiedObject = null;
                            LastCopiedObjectSyncReceivedAnchor = null;
                            LastCopiedObjectModifiedDate = null;
                        }

                        // The external sync date is kept only when IsValidDate accepts it;
                        // otherwise null is recorded as the external sync date.
                        if (IsValidDate(lastExternalSyncDate))
                        {
                            LastExternalSyncDate = lastExternalSyncDate;
                        }
                        else
                        {
                            LastExternalSyncDate = null;
                        }

                        // Marks the job InProgress, with empty delete, failure, filter and
                        // exception text, before any data moves. ProcessStartDateTime and
                        // ProcessSyncReceivedAnchor are read through .Value, so both must already
                        // hold values here.
                        RecordChangesComplete(servers, isUpload, ReplicationQueueUid, ProcessStartDateTime.Value, lastCopiedObject, ReplicationQueueStatus.InProgress, RootTable, RootUid, cacheMachineUid, servers.CacheServer.PrmDatabase, string.Empty, string.Empty, string.Empty, string.Empty, false, ProcessSyncReceivedAnchor.Value, LastExternalSyncDate, LastCopiedObjectSyncReceivedAnchor, LastCopiedObjectModifiedDate);

                        // Delete and merge jobs, and any job whose deleteOrMergeXML starts with
                        // "<root>", first re-initialise the retriever for this table with
                        // Guid.Empty as the root uid and then apply that XML. Only an Add job then
                        // falls through to normal retrieval. For any other action, continue starts
                        // the next pass of the for loop, which calls the loader again and takes
                        // the next queued item.
                        if (jobAction.Equals(ReplicationQueueAction.Merge) || jobAction.Equals(ReplicationQueueAction.Delete) || (!string.IsNullOrEmpty(deleteOrMergeXML) && deleteOrMergeXML.StartsWith("<root>")))
                        {
                            Init(_dbContext, cacheMachineUid, tableName, Guid.Empty, syncInitialized, lastSyncDate, lastSyncReceivedAnchor, _logger);
                            ApplyDeleteOrMerge(cacheMachineUid, isUpload, deleteOrMergeXML);

                            if (!jobAction.Equals(ReplicationQueueAction.Add))
                            {
                                continue;
                            }
                        }

                        // Normal path: the overload that takes the database context retrieves this
                        // table's changes from uid onward, using the job's sync flags, dates,
                        // anchor and object detail XML.
                        GetChanges(_dbContext, cacheMachineUid, isUpload, tableName, uid, syncInitialized, lastSyncDate, lastSyncReceivedAnchor, objectDetailXML, logger);
                    }
                    catch (Exception ex)
                    {
                        theException = ex;

                        // HandleRetry decides from the exception and the attempt number. A false
                        // result rethrows at once and ends GetChanges without unlocking.
                        if (ReplicationExceptionUtil.HandleRetry(ex, retryCnt))
                        {
                            continue;
                        }
                        throw;
                    }

                    // Reached after an attempt that did not throw, so each job is processed once
                    // unless an exception is retried.
                    break;
                }
                ReplicationExceptionUtil.ThrowIfExceptionSet(GetType().ToString(), retryCnt, theException, Logger);
            }
            while (moreChanges);

            // Runs only after the do-while ends normally. An exception escaping the loop skips
            // both unlocking and the status update.
            UnlockObject(cacheMachineUid, isUpload, Logger);
            UpdateInitialReplicationStatus(servers, cacheMachineUid, isUpload, Logger, context);
        }

        /// <summary>
        /// Event handler that commits one batch of gathered rows for the sender's root table. The
        /// sender is expected to be a ReplicationCacheTables, because its members are read without
        /// a null check. Uploads go to the master's WCF service after a version check; downloads
        /// are saved into the cache database in-process. The outcome, including XML of rows that
        /// failed to commit and of deleted uids, is written back with RecordChangesComplete. A
        /// non-fatal error is rethrown wrapped as "Error in replication" only after that
        /// bookkeeping.
        /// </summary>
        public void SaveData(object sender, ReplicationSyncTableEventArgs arg)
        {
            var cacheTables = sender as ReplicationCacheTables;

            var direction = arg.isUpload ? "uploaded" : "downloaded";
            var msg = string.Format("About to submit {0} data to server for table {1}", direction, cacheTables.RootTable);
            // GuidDone marks a finished table, so the last-copied object is logged only while the
            // table still has more to send.
            if (!arg.lastCopiedObject.Equals(ReplicationConstants.GuidDone))
            {
                msg += string.Format(", Last copied object=\"{0}\"", arg.lastCopiedObject);
            }
            Logging.LogMessage(cacheTables.Logger, msg, null);

            var isJobDone = false;
            // Starts true, so paths that never call SaveChanges keep a non-Fail status.
            // SaveChanges overwrites it through its out parameter.
            var tryAgain = true;

            var isContinue = false;
            Exception exception = null;
            string failedToCommitXML = string.Empty;
            List<Guid> deletedItems = null;
            List<string> commitedTables = null;
            string updateFilter = string.Empty;
            string deleteXML = string.Empty;
            long recordProcessCount = 0;
            // Runs any ListReplicationUpdateScript rows and may remove that table from
            // arg.ctvsResults before the batch is filtered below.
            isJobDone = ApplyUpdateScripts(cacheTables.Servers.CacheServer.PrmDatabase, arg.isUpload, arg.ctvsResults, arg.cacheMachineUid, cacheTables.Logger);
            try
            {
                // Only value sets with at least one row are sent. There is still work when such
                // rows exist, or when delete/merge XML or lock XML is pending.
                var ctvsToProcess = arg.ctvsResults.Where(s => s.Values.Count > 0).ToList();
                isContinue = ctvsToProcess.Count() > 0 || !string.IsNullOrEmpty(arg.deleteOrMergeInfo) || !string.IsNullOrEmpty(arg.lockObjectInfo);
                if (isContinue)
                {
                    var deleteOrMergeInfo = arg.deleteOrMergeInfo;
                    var lockObjectInfo = arg.lockObjectInfo;
                    var isSyncInitialized = false;

                    // The row total is posted as ItemTotal before sending and posted again as
                    // RecordProcessed once the outcome is recorded, on both the success and error
                    // paths.
                    recordProcessCount = ClientCacheManagerUtil.RowCount(cacheTables.RootTable, ctvsToProcess);
                    ReplicationStatusInfo.RecordProgress(cacheTables.Servers, arg.cacheMachineUid, arg.isUpload, cacheTables.RootTable, ProgressRecordType.ItemTotal, recordProcessCount, string.Empty, cacheTables.ReplicationUtil, cacheTables.Logger);

                    // Set from the caught exception and passed by ref to DisposeConnection in
                    // finally. That call runs after every attempt, and its result replaces the
                    // client variable.
                    var theClientConnectionIsOpen = false;
                    for (int retryCount = 0; retryCount < 5; retryCount++)
                    {
                        WCFClientChannel<IReplicationUtilities> client = null;
                        try
                        {
                            // Upload path: a server runtime context is required so the assembly
                            // versions and the cache database version can be sent to the master's
                            // DoVersionCheck before anything is saved.
                            if (arg.isUpload)
                            {
                                var srtc = ServerRuntimeContext.CurrentRuntimeContext;
                                if (srtc == null)
                                {
                                    throw new ApplicationException("Failed to get server runtime context - required for replication VersionCheck");
                                }

                                // One client is opened per attempt and shared by the version
                                // check, the external-id request and SaveChanges, all of which run
                                // against the master.
                                client = WCFConnectionCache.GetClient<IReplicationUtilities>(cacheTables.Servers.MasterServer.GetURI, null, null, true);
                                string UpgradeXML = "";
                                WCFConnectionCache.Invoke<IReplicationUtilities>(service =>
                                                                service.DoVersionCheck(
                                                                    cacheTables.Servers.MasterServer.PrmDatabase,
                                                                    Environment.MachineName,
                                                                    true,
                                                                    srtc.GetAssemblyVersion("cyviRix.Prm.BusinessObject.dll"),
                                                                    srtc.GetAssemblyVersion("Framework.dll"),
                                                                    srtc.GetPRMDBVersion(cacheTables.Servers.CacheServer.PrmDatabase),
                                                                    ref UpgradeXML),
                                                                client);

                                // External ids are requested from the master only when some table
                                // in the batch must carry them and some row still has null or
                                // DBNull in that column. ctvsToProcess is passed by ref, so the
                                // service may replace the batch. The returned XML is then written
                                // to the cache database by UpdateExternalId.
                                if (ctvsToProcess.Any(s => ReplicationUtil.TablesThatMustHaveExternalIds.ContainsKey(s.TableName)) && HasUnassignedExternalIDs(ctvsToProcess))
                                {
                                    var externalIdXML = string.Empty;
                                    if (WCFConnectionCache.Invoke<IReplicationUtilities, bool>(service =>
                                            service.PopulateExternalIDs(cacheTables.Servers.MasterServer.PrmDatabase, Environment.MachineName, ref ctvsToProcess, out externalIdXML),
                                        client))
                                    {
                                        UpdateExternalId(cacheTables.Servers.CacheServer.PrmDatabase, externalIdXML);
                                    }
                                }

                                // Through its out parameters, the master returns whether a retry
                                // is allowed, any exception, XML of uncommitted rows, deleted uids
                                // and committed tables. Here the master context argument is null,
                                // while the local download call below passes the master context.
                                isJobDone = WCFConnectionCache.Invoke<IReplicationUtilities, bool>(service =>
                                    service.SaveChanges(cacheTables.Servers.MasterServer.PrmDatabase, Environment.MachineName, arg.cacheMachineUid, arg.isUpload, cacheTables.RootTable, cacheTables.RootUid, isSyncInitialized,
                                        cacheTables.LastSyncReceivedAnchor, cacheTables.Servers.MasterServer.Server, null, ctvsToProcess, deleteOrMergeInfo, lockObjectInfo, cacheTables.SkipCreateConflictMessage, cacheTables.QueryOptimizeOption, cacheTables.OverrideQueryHintXML, out tryAgain, out exception, out failedToCommitXML, out deletedItems, out commitedTables), client);
                            }
                            else
                            {
                                // On download, a batch is flagged as sync-initialised only while
                                // global replication is known not to be done and the anchor is
                                // still -1 or lower. For example, false with an anchor of -1 gives
                                // true; false with an anchor of 40, or no stored value, leaves it
                                // false.
                                if (this.IsGlobalReplicationDone.HasValue)
                                {
                                    if (!this.IsGlobalReplicationDone.Value
                                     && cacheTables.LastSyncReceivedAnchor <= -1)
                                    {
                                        isSyncInitialized = true;
                                    }
                                }

                                // Download saves into the cache database in-process, through a
                                // ReplicationUtilities instance that is disposed after the call.
                                using (var repUtils = new ReplicationUtilities())
                                {
                                    isJobDone = repUtils.SaveChanges(cacheTables.Servers.CacheServer.PrmDatabase, Environment.MachineName, arg.cacheMachineUid, arg.isUpload, cacheTables.RootTable, cacheTables.RootUid, isSyncInitialized,
                                              cacheTables.LastSyncReceivedAnchor, cacheTables.Servers.MasterServer.Server, cacheTables.Servers.MasterServer, ctvsToProcess, deleteOrMergeInfo, lockObjectInfo, cacheTables.SkipCreateConflictMessage, cacheTables.QueryOptimizeOption, cacheTables.OverrideQueryHintXML, out tryAgain, out exception, out failedToCommitXML, out deletedItems, out commitedTables);
                                }
                            }

                            // One successful save ends the loop; only exceptions lead to another
                            // of the five attempts.
                            break;
                        }
                        catch (Exception ex)
                        {
                            theClientConnectionIsOpen = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                            if (ReplicationExceptionUtil.HandleRetry(ex, retryCount))
                            {
                                continue;
                            }

                            throw;
                        }
                        finally
                        {
                            client = ReplicationUtilities.DisposeConnection(client, ref theClientConnectionIsOpen);
                        }
                    }
                }
                else
                {
                    // A batch with nothing to send counts as a completed job.
                    isJobDone = true;
                }

                // An exception returned by SaveChanges is thrown here only when classed as fatal,
                // and the catch below rethrows it unchanged. A non-fatal one is kept, recorded
                // with the queue status, and raised at the end.
                if (exception != null && ReplicationExceptionUtil.IsFatalException(exception))
                {
                    throw exception;
                }

                // After a commit, upload-only tables are removed from the cache on upload and the
                // update filter is carried over. Deleted uids become XML for the queue record. For
                // example, uids A and B give "<root><object guid='A'/><object guid='B'/></root>".
                // Clearing arg.deleteOrMergeInfo stops the same delete or merge from being sent
                // again with this argument.
                if (isJobDone)
                {
                    Logging.LogMessage(cacheTables.Logger, string.Format("Data commited, marking replication complete for table {0}", cacheTables.RootTable), null);

                    if (arg.isUpload)
                    {
                        DeleteUploadOnlyTable(cacheTables.Servers.CacheServer.PrmDatabase, arg.isUpload, arg.ctvsResults);
                    }

                    if (!string.IsNullOrEmpty(arg.UpdateFilter))
                    {
                        updateFilter = arg.UpdateFilter;
                    }

                    if (deletedItems != null && deletedItems.Count > 0)
                    {
                        var deleteSb = new StringBuilder();
                        deleteSb.Append("<root>");
                        foreach (var uid in deletedItems)
                        {
                            deleteSb.AppendFormat("<object guid='{0}'/>", uid);
                        }

                        deleteSb.Append("</root>");
                        deleteXML = deleteSb.ToString();
                    }

                    arg.deleteOrMergeInfo = string.Empty;
                }

                // Done on success; otherwise the status chosen by GetNextFailedStatus when the job
                // was loaded. It is forced to Fail below when SaveChanges disallows a retry.
                var status = isJobDone
                                 ? ReplicationQueueStatus.Done
                                 : cacheTables.StatusToPostIfFails;

                // The failure XML and committed-table list on arg are reset on every call and
                // refilled only when a retry is allowed. The caller therefore sees only this
                // batch's results.
                arg.FailedToCommitXML = string.Empty;
                arg.CommitedTables.Clear();

                if (tryAgain)
                {
                    if (!string.IsNullOrEmpty(failedToCommitXML))
                    {
                        arg.FailedToCommitXML = failedToCommitXML;
                    }

                    if (commitedTables != null && commitedTables.Count > 0)
                    {
                        arg.CommitedTables.AddRange(new List<string>(commitedTables));
                    }
                }
                else
                {
                    status = ReplicationQueueStatus.Fail;
                }

                // The exception text is stored with the queue record, and the error flag is true
                // whenever that text is non-empty.
                var exceptionSt = (exception == null)
                                      ? string.Empty
                                      : exception.ToString();

                RecordChangesComplete(cacheTables.Servers, arg.isUpload, cacheTables.ReplicationQueueUid, cacheTables.ProcessStartDateTime.Value,
                                            arg.lastCopiedObject, status, cacheTables.RootTable, cacheTables.RootUid, arg.cacheMachineUid, cacheTables.Servers.CacheServer.PrmDatabase, deleteXML, arg.FailedToCommitXML, updateFilter, exceptionSt, !string.IsNullOrEmpty(exceptionSt), cacheTables.ProcessSyncReceivedAnchor.Value, cacheTables.ExternalSyncDate(cacheTables.RootTable), arg.lastCopiedObjectSyncReceivedAnchor, arg.lastCopiedObjectModifiedDate);

                if (isContinue)
                {
                    ReplicationStatusInfo.RecordProgress(cacheTables.Servers, arg.cacheMachineUid, arg.isUpload, cacheTables.RootTable, ProgressRecordType.RecordProcessed, recordProcessCount, string.Empty, cacheTables.ReplicationUtil, cacheTables.Logger);
                }
            }
            catch (Exception ex)
            {
                // Fatal errors propagate as they are and skip the queue record. Other errors are
                // combined with any exception from SaveChanges: the caught error's text becomes
                // the message and the earlier exception the inner one. The record is then posted
                // with StatusToPostIfFails and the error flag set.
                if (ReplicationExceptionUtil.IsFatalException(ex))
                {
                    throw;
                }

                if (exception != null)
                {
                    exception = new ApplicationException(ex.ToString(), exception);
                }
                else
                {
                    exception = ex;
                }

                RecordChangesComplete(cacheTables.Servers, arg.isUpload, cacheTables.ReplicationQueueUid, cacheTables.ProcessStartDateTime.Value,
                                     arg.lastCopiedObject, cacheTables.StatusToPostIfFails, cacheTables.RootTable, cacheTables.RootUid, arg.cacheMachineUid, cacheTables.Servers.CacheServer.PrmDatabase, deleteXML, arg.FailedToCommitXML, updateFilter, exception.ToString(), true, cacheTables.ProcessSyncReceivedAnchor.Value, cacheTables.ExternalSyncDate(cacheTables.RootTable), arg.lastCopiedObjectSyncReceivedAnchor, arg.lastCopiedObjectModifiedDate);

                if (isContinue)
                {
                    ReplicationStatusInfo.RecordProgress(cacheTables.Servers, arg.cacheMachineUid, arg.isUpload, cacheTables.RootTable, ProgressRecordType.RecordProcessed, recordProcessCount, string.Empty, cacheTables.ReplicationUtil, cacheTables.Logger);
                }
            }
            finally
            {
                // Cleared on every exit path, including a fatal rethrow.
                arg.ctvsToProcess = null;
            }

            // Non-fatal errors still reach the caller, but only after the queue record and
            // progress have been written.
            if (exception != null)
            {
                throw new ApplicationException("Error in replication", exception);
            }
        }

        /// <summary>
        /// Refreshes a single object of one table outside the queue loop. Init runs without queue
        /// creation, then per-table initialisation. If the table exists, the master supplies the
        /// process start time and per-table sync versions over WCF. The download retrieval then
        /// runs for objectUid alone. A missing table is logged and skipped before any service call.
        /// </summary>
        public void GetChanges(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, string tableName, Guid objectUid, DateTime lastSyncDate, DateTime currentSyncDate, bool syncInitialized, long lastSyncReceivedAnchor, long newSyncReceivedAnchor, DateTime expiredDate)
        {
            Init(servers, cacheMachineUid, isUpload, false, null);
            // Set after Init and before the per-table Init, so the expiry is in place before any
            // retrieval runs.
            ExpiredDate = expiredDate;

            Init(_dbContext, cacheMachineUid, tableName, Guid.Empty, syncInitialized, lastSyncDate, lastSyncReceivedAnchor, _logger);
            if (!DBInfo.TableExists(tableName))
            {
                Logging.LogMessage(Logger, string.Format("Replication: Table {0} does not exists - skipping", tableName), null);
                return;
            }

            // Initialised only for definite assignment; the service's out value replaces it.
            DateTime processStartupDateTime = DateTime.Now;
            Dictionary<string, long> processStartupSyncVersions = null;
            WCFConnectionCache.Invoke<IReplicationUtilities>(service =>
                                        service.GetProcessStartUpInfo(
                                         Servers.MasterServer.PrmDatabase,
                                         Environment.MachineName,
                                         false,
                                         out processStartupDateTime,
                                         out processStartupSyncVersions),
                    Servers.MasterServer.GetURI);

            // Both values come from the master, so RecordChangesComplete calls made during
            // retrieval use the master's start time and the versions just fetched.
            this.ProcessStartDateTime = processStartupDateTime;
            this.ProcessSyncReceivedAnchors = processStartupSyncVersions;
            this.ProcessSyncReceivedAnchor = this.GetProcessSyncVersion(this._dbContext, tableName);

            var keyColumn = KeyColumn(tableName);
            var selectByColumn = SelectByColumn(tableName);

            bool inSubset = false;
            int recCount = 1;
            IReplicationRelation parentRelation = null;
            var childrenNeedingUpdates = new Dictionary<string, bool>();

            // The key list holds only objectUid, with recCount 1, no subset, no parent relation
            // and an empty child-update map. Gathered rows are collected into ctvsResults.
            var keyValues = new List<object>() { objectUid, };

            var ctvsResults = new List<ICacheTableValues>();

            GetDataViaSyncTask_Download(
                cacheMachineUid,
                isUpload,
                tableName, keyColumn, selectByColumn, keyValues, inSubset, recCount, String.Empty, parentRelation, childrenNeedingUpdates, ctvsResults);
        }

        /// <summary>
        /// Applies delete or merge XML to one table outside the queue loop. It uses the same
        /// initialisation sequence as the single-object refresh, then sets the process sync anchor
        /// for the table, which must be done before the shared ApplyDeleteOrMerge runs.
        /// </summary>
        public void ApplyDeleteOrMerge(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, string tableName, string deleteOrMergeXML, DateTime lastSyncDate, DateTime currentSyncDate, bool syncInitialized, long lastSyncReceivedAnchor, long newSyncReceivedAnchor)
        {
            Init(servers, cacheMachineUid, isUpload, false, null);

            var ru = PRMReplicationUtil.Instance(servers);
            Init(_dbContext, cacheMachineUid, tableName, Guid.Empty, syncInitialized, lastSyncDate, lastSyncReceivedAnchor, _logger);
            this.ProcessSyncReceivedAnchor = this.GetProcessSyncVersion(this._dbContext, tableName);
            ApplyDeleteOrMerge(cacheMachineUid, isUpload, deleteOrMergeXML);
        }
        #endregion

        #region Protected APIs

        /// <summary>
        /// Handles the ListReplicationUpdateScript table carried in a batch and returns false when
        /// that table is absent. On download it runs each added or updated script row meant for
        /// myGuid, then removes the table from ctvsResults. On upload it only removes the table.
        /// When no row qualifies it returns true early and the table stays in the batch. A
        /// SqlException is logged with the failing statement and the method still returns true.
        /// Other exceptions propagate.
        /// </summary>
        protected bool ApplyUpdateScripts(IDBContext destDB, bool isUpload, List<ICacheTableValues> ctvsResults, Guid myGuid, ILog replicationLog)
        {
            string sqlText = string.Empty;

            try
            {
                ICacheTableValues lrusValues = ClientCacheManagerUtil.GetICacheTableValues("ListReplicationUpdateScript", ctvsResults);
                if (lrusValues == null)
                {
                    return false;
                }
                
                if (!isUpload)
                {
                    IEntityMap lrusMap = DefaultEntityMapFactory.SharedInstance.GetMap("ListReplicationUpdateScript");
                    var cacheMachineUidColId = lrusMap.GetPropertyOrdinal("CacheMachineUid");
                    // Only Add and Update rows qualify. The CacheMachineUid value must equal
                    // myGuid, or be null or DBNull. For example, an Update row with DBNull is
                    // selected, while a Delete row never is.
                    var lrusUpdScripts = lrusValues.Values.Where(s =>
                                                        {
                                                            var ret = false;
                                                            if (s.Operation == ChangeValueOperations.Add || s.Operation == ChangeValueOperations.Update)
                                                            {
                                                                var cmUid = ((object[])s.Values).ElementAt<object>(cacheMachineUidColId);
                                                                if (cmUid is Guid)
                                                                {
                                                                    ret = myGuid.Equals((Guid)cmUid);
                                                                }
                                                                else
                                                                {
                                                                    ret = cmUid == null || cmUid == DBNull.Value;
                                                                }
                                                            }
                                                            return ret;
                                                        }).ToList();

                    // This early return comes before the Remove below, so ctvsResults keeps the
                    // script table in this case.
                    if (lrusUpdScripts == null || lrusUpdScripts.Count() <= 0)
                    {
                        return true;
                    }

                    var sqlScriptColIdx = lrusMap.GetPropertyOrdinal("SqlScript");
                    foreach (var row in lrusUpdScripts)
                    {
                        var sqlScript = string.Empty;
                        var scriptObject = ((object[])row.Values).ElementAt<object>(sqlScriptColIdx);
                        // A non-string script value leaves sqlScript empty, and the row is
                        // skipped.
                        if (scriptObject is string)
                        {
                            sqlScript = (string)scriptObject;
                        }

                        if (!string.IsNullOrEmpty(sqlScript))
                        {
                            replicationLog.Info(string.Format("About to run updated script {0}, ", sqlScript));

                            #region Split in case there are multiple scripts in a string
                            // Splits on "go" as a whole word in any case. For example, "UPDATE A
                            // ... GO UPDATE B ..." yields two statements, while "goto" or "ago"
                            // cause no split. Pieces that are empty after Trim are skipped.
                            string[] update_list = Regex.Split(sqlScript, "\\bgo\\b", RegexOptions.IgnoreCase);
                            foreach (string u_list in update_list)
                            {
                                // Kept in a variable declared outside the try, so the SqlException
                                // log names the statement that was running.
                                sqlText = u_list.Trim();
                                if (string.IsNullOrEmpty(sqlText))
                                {
                                    continue;
                                }
                                
                                for (int retryCount = 0; retryCount < 5; retryCount++)
                                {
                                    try
                                    {
                                        // Each attempt opens a fresh connection on destDB's
                                        // connection string and allows the statement 300 seconds.
                                        using (var conn = new SqlConnection(destDB.ConnectString))
                                        {
                                            conn.Open();
                                            using (var cmd = new SqlCommand(sqlText, conn))
                                            {
                                                cmd.CommandTimeout = 300;
                                                cmd.ExecuteNonQuery();
                                            }
                                        }
                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        if (ReplicationExceptionUtil.HandleRetry(ex, retryCount))
                                        {
                                            continue;
                                        }
                                        throw;
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }

                // Removing the table here keeps the script rows out of the batch that SaveData
                // sends on.
                ctvsResults.Remove(lrusValues);
            }
            catch (SqlException e)
            {
                replicationLog.Error("An error occured attempting to apply SQL script " + sqlText, e);
            }
            return true;
        }

        /// <summary>
        /// Download-only step, run when the cache machine's initial replication is not yet
        /// complete. If the resolved cache server name is this machine, global replication is
        /// marked done and the status is updated locally; otherwise both go through the master's
        /// service under that name. Up to five attempts are made. A download task with the cache
        /// machine uid and "StartDownload" is then started through ReplicationScheduler.
        /// </summary>
        protected void UpdateInitialReplicationStatus(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, ILog replicationLog, IContext[] context)
        {
            if (isUpload || IsInitalReplicationCompleted(cacheMachineUid))
            {
                return;
            }
            replicationLog.Info("Marking initial replication complete because the server has no more work for us");

            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                try
                {
                    string CacheServerName = null;
                    CacheServerName = getRootServerName(servers.CacheServer.Server);
                    var rootMasterServerName = getRootServerName(servers.MasterServer.Server);

                    // A cache server configured as LOCALHOST, on a machine other than the master's
                    // root server, is named by its DNS host name. If the name is still LOCALHOST
                    // after that, the data source of the cache connection string is used instead.
                    if (servers.CacheServer.Server.ToUpper() == "LOCALHOST" && Environment.MachineName.ToUpper() != rootMasterServerName.ToUpper())
                    {
                        CacheServerName = System.Net.Dns.GetHostName();
                    }
                    if (CacheServerName.ToUpper() == "LOCALHOST")
                    {
                        var builder = new System.Data.Common.DbConnectionStringBuilder();
                        builder.ConnectionString = servers.CacheServer.PrmDatabase.ConnectString;
                        CacheServerName = builder["data source"].ToString();
                    }

                    // The comparison ignores case. A match means the cache database is on this
                    // machine and can be updated without the master's service.
                    if (String.Equals(Environment.MachineName, CacheServerName, StringComparison.OrdinalIgnoreCase))
                    {
                        using (var repUtils = new ReplicationUtilities())
                        {
                            repUtils.MarkGlobalReplicationDone(servers.CacheServer.PrmDatabase, Environment.MachineName, cacheMachineUid);
                        }

                        ReplicationStatusInfo.UpdateInitialReplicationStatus(servers, cacheMachineUid, ReplicationUtil, replicationLog);
                    }
                    else
                    {
                        WCFConnectionCache.Invoke<IReplicationUtilities>(service => service.MarkGlobalReplicationDone(servers.MasterServer.PrmDatabase, CacheServerName, cacheMachineUid), servers.MasterServer.GetURI);

                        WCFConnectionCache.Invoke<IReplicationUtilities>(service => service.UpdateInitialReplicationStatus(cacheMachineUid, context), servers.MasterServer.GetURI);
                    }
                }
                catch (Exception ex)
                {
                    if (ReplicationExceptionUtil.HandleRetry(ex, retryCount))
                    {
                        continue;
                    }
                    throw;
                }
                break;
            }

            // The scheduler receives the uid text with "StartDownload", and a context array
            // holding only the server pair.
            string[] contextParams = new string[2] { cacheMachineUid.ToString(), "StartDownload" };
            IContext[] ctx = new IContext[1] { servers };
            ReplicationScheduler.StartDownloadTask(ctx, contextParams, Logger);
        }

        /// <summary>
        /// Binds the server pair and the logger, falling back to Logging.MyLogger. It picks the
        /// source database by direction, caches the initial-replication flag for downloads,
        /// optionally builds the queue, and reloads the locks from the cache database.
        /// LockObjectInfos receives true only when initRQ is set and initial replication is
        /// complete, as checked after the queue step.
        /// </summary>
        protected void Init(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, bool initRQ, ILog logger)
        {
            Servers = servers;
            _logger = (logger != null) ? logger : Logging.MyLogger;

            this._ru = PRMReplicationUtil.Instance(servers);
            this._dbContext = isUpload ? servers.CacheServer.PrmDatabase : servers.MasterServer.PrmDatabase;

            if (!isUpload)
            {
                this._IsGlobalReplicationDone = this.IsInitalReplicationCompleted(cacheMachineUid);
            }

            if (initRQ)
            {
                InitReplicationQueue(cacheMachineUid, isUpload);
            }

            _lockObjects = new LockObjectInfos(initRQ && IsInitalReplicationCompleted(cacheMachineUid));
            _lockObjects.Load(Servers.CacheServer.PrmDatabase, cacheMachineUid, isUpload, this._logger);
        }

        /// <summary>
        /// Loads the next queue item. Every out value is defaulted first: empty table, Add,
        /// GuidFirstObject, install dates and anchor -1. LoadJobs overwrites all of them except
        /// objectUid, so objectUid is always returned as GuidFirstObject, and the loaded uid
        /// becomes ReplicationQueueUid instead. Uploads read the cache database locally; downloads
        /// call the master through a client disposed in finally. When work exists,
        /// StatusToPostIfFails comes from GetNextFailedStatus, which may also change lastSyncDate
        /// by ref.
        /// </summary>
        protected bool GetChanges(Guid cacheMachineUid, bool isUpload, out string tableName, out ReplicationQueueAction jobAction, out Guid objectUid, out object lastCopiedObject, out long? lastCopiedObjectSyncReceivedAnchor, out DateTime? lastCopiedObjectModifiedDate, out bool syncInitialized, out DateTime lastSyncDate, out DateTime lastExternalSyncDate, out long lastSyncReceivedAnchor, out string objectDetailXML, out string deleteOrMergeXML)
        {
            var queueTypeSt = ReplicationConfigUtil.QueueType(isUpload);
            Logging.LogMessage(Logger, string.Format("About to get pending {0} queue item (SP: Replication_LoadJobs), cache machine=[{1}].", queueTypeSt, cacheMachineUid.ToString()), null);

            //Set default value
            ReplicationQueueUid = Guid.Empty;
            // Reset before loading, so a run with no work leaves an empty queue uid and the Done
            // fallback status.
            StatusToPostIfFails = ReplicationQueueStatus.Done;
            tableName = string.Empty;
            jobAction = ReplicationQueueAction.Add;
            objectUid = ReplicationConstants.GuidFirstObject;
            lastCopiedObject = null;
            lastCopiedObjectSyncReceivedAnchor = null;
            lastCopiedObjectModifiedDate = null;
            syncInitialized = false;
            lastSyncDate = _ru.FirstInstallDate;
            lastExternalSyncDate = _ru.FirstInstallDate;
            lastSyncReceivedAnchor = -1;
            objectDetailXML = string.Empty;
            deleteOrMergeXML = string.Empty;

            var initReplicationComplete = IsInitalReplicationCompleted(cacheMachineUid);

            var hasMoreWork = false;
            Guid uid;
            ReplicationQueueStatus oldStatus;

            var hadException = false;
            WCFClientChannel<IReplicationUtilities> client = null;
            try
            {
                if (isUpload)
                {
                    using (var repUtils = new ReplicationUtilities())
                    {
                        hasMoreWork = repUtils.LoadJobs(Servers.CacheServer.PrmDatabase, Environment.MachineName, cacheMachineUid, initReplicationComplete,
                                                        out uid, out jobAction, out oldStatus, out tableName, out lastCopiedObject, out lastCopiedObjectSyncReceivedAnchor, out lastCopiedObjectModifiedDate, out syncInitialized, out lastSyncDate, out lastExternalSyncDate,
                                                        out lastSyncReceivedAnchor, out objectDetailXML, out deleteOrMergeXML);
                    }
                }
                else
                {
                    client = WCFConnectionCache.GetClient<IReplicationUtilities>(GetServerURI(), null, null, true);

                    using (new CallToServer())
                    {
                        hasMoreWork = client.Call.LoadJobs(Servers.MasterServer.PrmDatabase, Environment.MachineName, cacheMachineUid,
                            initReplicationComplete,
                            out uid, out jobAction, out oldStatus, out tableName, out lastCopiedObject, out lastCopiedObjectSyncReceivedAnchor, out lastCopiedObjectModifiedDate, out syncInitialized, out lastSyncDate, out lastExternalSyncDate,
                                                        out lastSyncReceivedAnchor, out objectDetailXML, out deleteOrMergeXML);
                    }
                }
            }
            catch (Exception ex)
            {
                // The classification is passed by ref to DisposeConnection in finally before the
                // exception is rethrown.
                hadException = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                throw;
            }
            finally
            {
                client = ReplicationUtilities.DisposeConnection(client, ref hadException);
            }

            // With no work, the values already written to the out parameters are returned, and
            // ReplicationQueueUid stays Guid.Empty.
            if (!hasMoreWork)
            {
                Logging.LogMessage(Logger, string.Format("No {0} queue item to perform (SP: Replication_LoadJobs), cache machine=[{1}].", queueTypeSt, cacheMachineUid.ToString()), null);
                return hasMoreWork;
            }

            ReplicationQueueUid = uid;
            StatusToPostIfFails = GetNextFailedStatus(ReplicationUtil, Servers.CacheServer.PrmDatabase, cacheMachineUid, tableName, objectUid, jobAction, oldStatus, ref lastSyncDate);

            return hasMoreWork;
        }

        /// <summary>
        /// Does nothing for an empty cache machine uid. Otherwise it asks the cache database for an
        /// upload queue or the master for a download queue, with up to five attempts and each
        /// failure logged. The response text supplies the item total for the log and is passed to
        /// SetOtherServerReplicationStatus with the opposite direction flag and the InitUploadQueue
        /// or InitDownloadQueue status.
        /// </summary>
        protected void InitReplicationQueue(Guid cacheMachineUid, bool isUpload)
        {
            if (cacheMachineUid.Equals(Guid.Empty))
            {
                return;
            }

            string response = string.Empty;
            ReplicationStatusType replicationStatus = isUpload ? ReplicationStatusType.InitUploadQueue : ReplicationStatusType.InitDownloadQueue;

            var hadException = false;
            var localServerName = Environment.MachineName;
            var queueTypeSt = ReplicationConfigUtil.QueueType(isUpload);
            Logging.LogMessage(Logger, string.Format("{0}::About to create {1} queue, cache machine=[{2}].", GetType().ToString(), queueTypeSt, localServerName), null);

            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                // Reset on each attempt, so text from a failed attempt is not parsed afterwards.
                response = string.Empty;
                WCFClientChannel<IReplicationUtilities> client = null;
                try
                {
                    if (isUpload)
                    {
                        using (var repUtils = new ReplicationUtilities())
                        {
                            repUtils.InitReplicationQueue(Servers.CacheServer.PrmDatabase, Environment.MachineName, cacheMachineUid, isUpload, out response);
                        }
                    }
                    else
                    {
                        client = WCFConnectionCache.GetClient<IReplicationUtilities>(GetServerURI(), null, null, true);
                        WCFConnectionCache.Invoke<IReplicationUtilities>(service => service.InitReplicationQueue(Servers.MasterServer.PrmDatabase, Environment.MachineName, cacheMachineUid, isUpload, out response), client);
                    }

                    break;
                }
                catch (Exception ex)
                {
                    hadException = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    var error2 = string.Format("Error occurs in [{0}] while create {1} queue for cache machine [{2}].", GetType().ToString(), queueTypeSt, localServerName);
                    Logging.LogException(Logger, error2, ex);

                    if (ReplicationExceptionUtil.HandleRetry(ex, retryCount))
                    {
                        continue;
                    }
                    throw;
                }
                finally
                {
                    client = ReplicationUtilities.DisposeConnection(client, ref hadException);
                }
            }

            // The total is read with .Value, so QueueItemTotal must yield a value for this
            // response.
            var itemTotal = ReplicationConfigUtil.QueueItemTotal(isUpload, response);
            ReplicationStatusInfo.SetOtherServerReplicationStatus(Servers, cacheMachineUid, !isUpload, response, replicationStatus, ReplicationUtil, Logger);
            Logging.LogMessage(Logger, string.Format("{0}::{1} queue created successful, cache machine=[{2}], queue item total={3}.\r\nResponse={4}", GetType().ToString(), queueTypeSt, localServerName, itemTotal.Value, response), null);
        }

        /// <summary>
        /// After an upload commit, deletes from the cache database the added or updated rows of
        /// tables whose rule config has TransferDirection="Upload". Each table uses its onDelete
        /// procedure when one is configured, and otherwise a direct DELETE under a change-tracking
        /// context. Commands are built 500 at a time. Each batch gets up to five attempts and is
        /// abandoned, without throwing, when HandleRetry declines. Every error is logged and none
        /// propagates.
        /// </summary>
        protected void DeleteUploadOnlyTable(IDBContext dbContext, bool isUpload, List<ICacheTableValues> ctvsResults)
        {
            if (ctvsResults == null || ctvsResults.Count <= 0)
            {
                return;
            }

            Regex onDeleteRegex = null;
            List<IGrouping<string, ICacheTableValues>> uploadOnlyTableGrps = null;
            try
            {
                var xpath = string.Format("tables/table[@TransferDirection=\"{0}\"]", "Upload");
                // Joins the configured upload-only names with batch tables that have rows.
                // Grouping by name gathers several value sets of the same table together.
                uploadOnlyTableGrps = (from name in
                                           (from s in DBInfo.RuleConfigDocument.SelectNodes(xpath).OfType<XmlElement>()
                                            select s.GetAttribute("name"))
                                       join dt in
                                           (from s in ctvsResults
                                            where s.Values.Count > 0
                                            select s) on name equals dt.TableName
                                       group dt by dt.TableName
                                           into uploadOnlyGrp
                                           select uploadOnlyGrp).ToList();
                if (uploadOnlyTableGrps == null || uploadOnlyTableGrps.Count() <= 0)
                {
                    return;
                }

                var uidParameter = string.Empty;
                var changeContextParameter = string.Empty;
                var onDeleteSP = string.Empty;
                // Parses onDelete values of the form "procedure @uidParam, @contextParam". For
                // example, "dbo.DelX @Uid, @Ctx" gives sp "dbo.DelX", uid "@Uid" and ChangeContext
                // "@Ctx" after Trim.
                onDeleteRegex = new Regex(@"(?=)(?<sp>.*)(?<uid>@.*).*,.*(?<ChangeContext>@.*)",
                                          RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
                foreach (var grp in uploadOnlyTableGrps)
                {
                    var tableName = grp.Key;
                    // Reset for each table, so one table's procedure and parameter names never
                    // carry over to the next.
                    onDeleteSP = string.Empty;
                    uidParameter = string.Empty;
                    changeContextParameter = string.Empty;
                    var tableRulePath = string.Format("tables/table[@name = '{0}']", tableName);
                    var tableNode = (XmlElement)DBInfo.RuleConfigDocument.SelectSingleNode(tableRulePath);
                    if (tableNode != null)
                    {
                        onDeleteSP = tableNode.GetAttribute("onDelete");
                        if (!string.IsNullOrEmpty(onDeleteSP))
                        {
                            var spMatch = onDeleteRegex.Match(onDeleteSP);
                            try
                            {
                                if (spMatch != null)
                                {
                                    onDeleteSP = spMatch.Groups["sp"].Value.Trim();
                                    uidParameter = spMatch.Groups["uid"].Value.Trim();
                                    changeContextParameter = spMatch.Groups["ChangeContext"].Value.Trim();
                                }
                                else
                                {
                                    onDeleteSP = string.Empty;
                                    Logging.LogError(Logger, string.Format("Invalid onDelete extended property ['{0}', '{1}']", tableName, onDeleteSP));
                                }
                            }
                            finally
                            {
                                spMatch = null;
                            }
                        }
                    }

                    // Resolves the database name used in [db]..[table]. The first primary key
                    // column's ordinal then locates the key in each row's value array.
                    var db = ReplicationConfigUtil.GetDBForTable(dbContext.Database, tableName);
                    var map = DefaultEntityMapFactory.SharedInstance.GetMap(tableName);
                    var primaryKeyColumn = map.PrimaryKeyColumns[0];
                    var columnIdx = map.GetPropertyOrdinal(primaryKeyColumn);
                    foreach (var tableVal in grp)
                    {
                        // Only Add and Update rows with a non-empty Guid key are kept. Distinct
                        // removes repeats, so keys A, A, B give [A, B].
                        List<IChangeValues> allKeyValues =
                            (from s in tableVal.Values.OfType<IChangeValues>()
                             where
                                 (s.Operation == ChangeValueOperations.Add ||
                                  s.Operation == ChangeValueOperations.Update) &&
                                 ((object[])s.Values).ElementAt<object>(columnIdx) is Guid
                                 && !((Guid)((object[])s.Values).ElementAt<object>(columnIdx)).Equals(Guid.Empty)
                             select s).ToList();
                        List<Guid> idList = null;

                        if (allKeyValues != null && allKeyValues.Count() > 0)
                        {
                            idList = (from s in allKeyValues
                                      select (Guid)((object[])s.Values).ElementAt<object>(columnIdx)).Distinct().ToList();
                        }

                        if (idList != null && idList.Count() > 0)
                        {
                            #region Preprocess: Remove empty Guid
                            idList = (from s in idList.OfType<Guid>() where !s.Equals(Guid.Empty) select s).ToList();
                            #endregion

                            var recordNo = 0;
                            List<IDataStoreCommand> deletes = null;
                            // recordNo advances across calls, so each pass takes the next run of
                            // up to 500 ids. The loop ends when a call builds no commands.
                            while (this.BuildUploadOnlyTableDeleteCommand(db, isUpload, map, idList, onDeleteSP, uidParameter, changeContextParameter, ref recordNo, out deletes))
                            {
                                for (int retryCount = 0; retryCount < 5; retryCount++)
                                {
                                    try
                                    {
                                        // Each batch of up to 500 commands is sent in a single
                                        // ExecuteNonQuery call on a new object context.
                                        using (var repCtx = dbContext.GetObjectContext("DeleteUploadOnlyTable", true, null))
                                        {
                                            repCtx.ExecuteNonQuery(deletes.ToArray());
                                        }
                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logging.LogError(Logger, string.Format("Error occurs in DeleteUploadOnlyTable while delete '{0}' table.", tableName), ex);
                                        if (ReplicationExceptionUtil.HandleRetry(ex, retryCount))
                                        {
                                            continue;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogError(Logger, "Error occurs in DeleteUploadOnlyTable", ex);
            }
            finally
            {
                onDeleteRegex = null;
                uploadOnlyTableGrps = null;
            }
        }

        protected void UpdateExternalId(IDBContext dbContext, string externalIdXML)
        {
            if (string.IsNullOrEmpty(externalIdXML) || !externalIdXML.StartsWith("<tables>"))
            {
                return;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(externalIdXML);

            var tableNodesGrps = (from s in xmlDoc.SelectNodes("tables/table").OfType<XmlElement>()
                                  group s by s.GetAttribute("name")).ToList();

            var dataStoreCommands = new List<IDataStoreCommand>();
            foreach (var tableRuleGrp in tableNodesGrps)
            {
                foreach (XmlElement tableRule in tableRuleGrp)
                {
                    var tableName = tableRule.GetAttribute("name");
                    var primaryColumn = tableRule.GetAttribute("primaryColumn");
                    var primaryKeyValue = tableRule.GetAttribute("primaryKeyValue");
                    var externalIdColumn = tableRule.GetAttribute("externalIdColumn");
                    var externalIdValue = tableRule.GetAttribute("externalIdValue");

                    var sql = string.Format("UPDATE {0} SET {1} = @{1} WHERE {2} = @{2}", tableName, externalIdColumn, primaryColumn);

                    var cmd = new DbObjectContextCommand(sql);
                    // Each update is allowed 1800 seconds, and the key and external id values are
                    // bound as parameters rather than placed in the text.
                    cmd.Timeout = 1800;
                    cmd.AddParameter("@" + primaryColumn, primaryKeyValue);
                    cmd.AddParameter("@" + externalIdColumn, externalIdValue);
                    dataStoreCommands.Add(cmd);
                }
            }

            if (dataStoreCommands.Count > 0)
            {
                for (int retryCount = 0; retryCount < 5; retryCount++)
                {
                    try
                    {
                        using (var repCtx = dbContext.GetObjectContext(GetType().ToString(), true, null))
                        {
                            repCtx.ExecuteNonQuery(dataStoreCommands.ToArray());
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ReplicationExceptionUtil.HandleRetry(ex, retryCount))
                        {
                            continue;
                        }

                        throw;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any row of a table listed in TablesThatMustHaveExternalIds has
        /// null or DBNull in that table's external id column. Unlisted tables, listed tables whose
        /// column entry is null, and columns absent from map.Columns are skipped. The index comes
        /// from map.Columns rather than GetPropertyOrdinal.
        /// </summary>
        protected bool HasUnassignedExternalIDs(List<ICacheTableValues> ctvsToProcess)
        {
            foreach (var tableVal in ctvsToProcess)
            {
                var externalIdColumn = string.Empty;
                if (ReplicationUtil.TablesThatMustHaveExternalIds.ContainsKey(tableVal.TableName))
                {
                    var externalIdColumnObject = ReplicationUtil.TablesThatMustHaveExternalIds[tableVal.TableName];
                    if (externalIdColumnObject != null)
                    {
                        externalIdColumn = (string)externalIdColumnObject;
                    }
                }

                if (!string.IsNullOrEmpty(externalIdColumn))
                {
                    var map = DefaultEntityMapFactory.SharedInstance.GetMap(tableVal.TableName);
                    var columnIdx = map.Columns.ToList().IndexOf(externalIdColumn);
                    if (columnIdx >= 0)
                    {
                        foreach (var row in tableVal.Values)
                        {
                            if (((object[])row.Values)[columnIdx] == null || ((object[])row.Values)[columnIdx] == DBNull.Value)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the XML of the locks held in _lockObjects, or an empty string when none are
        /// loaded. UnlockObject relies on this string.
        /// </summary>
        protected string LockObjectXML(Guid cacheMachineUid, bool isUpload)
        {
            string lockObjectInfo = string.Empty;
            if (_lockObjects == null || _lockObjects.Count() <= 0)
            {
                return lockObjectInfo;
            }

            lockObjectInfo = _lockObjects.ToXML();
            return lockObjectInfo;
        }

        /// <summary>
        /// Adds locks for the rows in ctvsResults and returns the XML produced by Add. It returns
        /// an empty string when RetrieveDataForRetryOnError is true or when no lock set is loaded.
        /// </summary>
        protected override string LockObjectXML(Guid cacheMachineUid, bool isUpload, List<ICacheTableValues> ctvsResults)
        {
            string lockObjectInfo = string.Empty;
            if (!RetrieveDataForRetryOnError.HasValue || !RetrieveDataForRetryOnError.Value)
            {
                var locObjs = this.LockObjects;
                if (locObjs != null)
                {
                    lockObjectInfo = this.LockObjects.Add(Servers.CacheServer.PrmDatabase, cacheMachineUid, isUpload, ctvsResults, Logger);
                }
            }
            return lockObjectInfo;
        }

        /// <summary>
        /// Runs only when the lock XML starts with "&lt;tables&gt;". On upload the locks are
        /// released through the master's service; on download they are released in the cache
        /// database. A second loop then deletes the stored lock records from the cache database.
        /// Each step is retried up to five times, and a final failure is rethrown.
        /// </summary>
        protected void UnlockObject(Guid cacheMachineUid, bool isUpload, ILog logger)
        {
            string lockObjectInfo = this.LockObjectXML(cacheMachineUid, isUpload);
            if (string.IsNullOrEmpty(lockObjectInfo) || !lockObjectInfo.StartsWith("<tables>"))
            {
                return;
            }

            var hadException = false;
            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                WCFClientChannel<IReplicationUtilities> client = null;
                try
                {
                    Logging.LogMessage(logger, string.Format("Begin unlock object ({0}). Lock info={1}", retryCount, lockObjectInfo), null);
                    if (isUpload)
                    {
                        client = WCFConnectionCache.GetClient<IReplicationUtilities>(GetServerURI(), null, null, true);
                        WCFConnectionCache.Invoke<IReplicationUtilities>(service => service.UnlockObject(Servers.MasterServer.PrmDatabase, Environment.MachineName, cacheMachineUid, isUpload, lockObjectInfo), client);
                    }
                    else
                    {
                        using (var repUtils = new ReplicationUtilities())
                        {
                            repUtils.UnlockObject(Servers.CacheServer.PrmDatabase, Environment.MachineName, cacheMachineUid, isUpload, lockObjectInfo);
                        }
                    }
                    Logging.LogMessage(logger, string.Format("End unlock object ({0}). Lock info={1}", retryCount, lockObjectInfo), null);

                    break;
                }
                catch (Exception ex)
                {
                    hadException = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    Logging.LogException(logger, string.Format("Error occurs in {0} while unlock objects. Lock info={1}", GetType().ToString(), lockObjectInfo), ex);
                    if (ReplicationExceptionUtil.HandleRetry(ex, retryCount))
                    {
                        continue;
                    }

                    throw;
                }
                finally
                {
                    client = ReplicationUtilities.DisposeConnection(client, ref hadException);
                }
            }

            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                try
                {
                    using (var repUtils = new ReplicationUtilities())
                    {
                        Logging.LogMessage(logger, string.Format("Begin delete lock object info ({0}). Lock info={1}", retryCount, lockObjectInfo), null);
                        repUtils.DeleteLockObject(Servers.CacheServer.PrmDatabase, Environment.MachineName, cacheMachineUid, isUpload);
                        Logging.LogMessage(logger, string.Format("End delete lock object info ({0}). Lock info={1}", retryCount, lockObjectInfo), null);
                    }
                }
                catch (Exception ex)
                {
                    Logging.LogException(logger, string.Format("Error occurs in {0} while delete lock object info. Lock info={1}", GetType().ToString(), lockObjectInfo), ex);
                    if (ReplicationExceptionUtil.HandleRetry(ex, retryCount))
                    {
                        continue;
                    }

                    throw;
                }

                break;
            }
        }

        protected bool BuildUploadOnlyTableDeleteCommand(string db, bool isUpload, IEntityMap map, List<Guid> keyValues, string onDeleteSP, string uidParameter, string changeContextParameter, ref int recordNo, out List<IDataStoreCommand> dataStoreCommands)
        {
            bool isExceedMaxCnt = false;
            dataStoreCommands = null;
            if (keyValues == null || keyValues.Count() <= 0)
            {
                return isExceedMaxCnt;
            }

            dataStoreCommands = new List<IDataStoreCommand>();
            for (int i = 0; i < 500 && recordNo < keyValues.Count(); i++)
            {
                #region Var Declaration
                // ISNULL supplies 0 when no context is set, and the OR keeps existing bits while
                // adding 1 for upload or 2 for download. For example, an existing value of 4 on
                // download gives 6.
                var cmnText =
                   "DECLARE @contextInfo INT\r\n" +
                    "SET @contextInfo = CAST (SUBSTRING (ISNULL (CONTEXT_INFO (), 0), 1, 4) AS INT) | " + (isUpload ? 1 : 2) + "\r\n" +
                    "SET CONTEXT_INFO @contextInfo\r\n";
                #endregion

                cmnText += "\r\n";
                // Without a procedure, @originator_id is appended after the first 32 bytes of the
                // context. The row is deleted under CHANGE_TRACKING_CONTEXT only if it exists, so
                // a missing row is not an error.
                if (string.IsNullOrEmpty(onDeleteSP))
                {
                    cmnText +=
                                "DECLARE @fullContextInfo VARBINARY (128)\r\n" +
                                "SET @fullContextInfo = SUBSTRING (CONTEXT_INFO (), 1, 32) + @originator_id\r\n" +
                                "SET CONTEXT_INFO @fullContextInfo\r\n" +
                    "\r\n" +
                    "IF EXISTS (SELECT TOP 1 * FROM [{0}]..[{1}] WHERE [{2}] = @{2})\r\n" +
                    "BEGIN\r\n" +
                    "\tWITH CHANGE_TRACKING_CONTEXT (@originator_id)\r\n" +
                    "\t\tDELETE FROM [{0}]..[{1}] WHERE [{2}] = @{2}\r\n" +
                    "END";
                    cmnText = string.Format(cmnText, db, map.TableName, map.PrimaryKeyColumns[0]);
                    uidParameter = "@" + map.PrimaryKeyColumns[0];
                    changeContextParameter = "@originator_id";
                }
                else
                {
                    cmnText += "EXEC " + onDeleteSP + " " + uidParameter + ", " + changeContextParameter;
                }

                DbObjectContextCommand objectCommand = new DbObjectContextCommand(cmnText);
                objectCommand.Timeout = 1800;

                // A procedure call is sent as a text EXEC statement, with the parsed parameter
                // names bound below.
                if (!string.IsNullOrEmpty(onDeleteSP))
                {
                    objectCommand.CommandType = System.Data.CommandType.Text;
                }


                objectCommand.AddParameter(uidParameter, keyValues.ElementAt<Guid>(recordNo));
                // The change-tracking context value is the ASCII bytes of a fixed string,
                // identical for every command.
                objectCommand.AddParameter(changeContextParameter, System.Text.Encoding.ASCII.GetBytes("Replication::UploadJobXX111111".ToCharArray()));
                dataStoreCommands.Add(objectCommand);

                recordNo++;
            }

            isExceedMaxCnt = dataStoreCommands.Count() > 0;

            if (!isExceedMaxCnt)
            {
                dataStoreCommands = null;
            }
            return isExceedMaxCnt;
        }
        #endregion

        #region Protected Prop
        /// <summary>
        /// Exposes the same instance as _lockObjects, which is null before Init and after Dispose.
        /// </summary>
        protected LockObjectInfos LockObjects
        {
            get
            {
                return _lockObjects;
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Reachable only through IDisposable. It drops the database reference, clears and releases
        /// the lock set, then calls ReleaseResource.
        /// </summary>
        void IDisposable.Dispose()
        {
            _dbContext = null;
            if (_lockObjects != null)
            {
                _lockObjects.Clear(); _lockObjects = null;
            }
            ReleaseResource();
        }
        #endregion
    } // class ReplicationCacheTables
} // namespace cyviRix.Framework.Replication
