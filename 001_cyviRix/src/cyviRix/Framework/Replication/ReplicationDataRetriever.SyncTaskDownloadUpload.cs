/*
 * Gathers replicated table rows batch by batch through a client cache manager, reached over WCF
 * for download and created locally on the database context for upload, and hands the rows to
 * SyncTableEvent subscribers. The three gathering methods run the same sequence: CreateCacheTable,
 * then Initialize, then SetMaxRows, then GetCacheTableData until it reports the last batch.
 * Outside retry-on-error mode, each batch goes to GetChanges, which follows foreign keys
 * recursively into the shared ctvsResults list, and GetTablesToProcess adds non-admin dependent
 * tables when WalkNonAdminTableDependency allows it. A failing attempt is retried up to five
 * times, and the last exception is passed to ThrowIfExceptionSet. WriteDeleteAndMergeXml turns
 * delete records into XML, and GetNextFailedStatus advances a failed queue job's status.
 */
using Dapper;
using cyviRix.Framework;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Net;
using cyviRix.Framework.Replication;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Replication;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core.Util;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ApplicationServer.Interfaces;

namespace cyviRix.Framework.Replication
{
    public abstract partial class ReplicationDataRetriever : IReplicationDataRetriever
    {
        /// <summary>
        /// Downloads rows keyed by a list of values through a remote IClientCacheManager, opening a
        /// new WCF client on each attempt. Rows end up in ctvsResults, which is cleared after each
        /// SyncTableEvent call when there is a subscriber.
        /// </summary>
        protected void GetDataViaSyncTask_Download(System.Guid cacheMachineUid
            , bool isUpload
            , string tableName
            , string keyColumn
            , string selectByColumn
            , List<object> objectValues
            , bool followAdminTables
            , int depth
            , string updateFilter
            , IReplicationRelation itemToProcess
            , Dictionary<string, bool> joinHistoryVisited
            , List<ICacheTableValues> ctvsResults)
        {
            // An empty key list returns at once, so no connection is opened and nothing is thrown.
            if (objectValues.Count <= 0)
                return;

            // IsCommunicationFaultedException sets this through ref; when true, the next attempt
            // calls MaxRows again with the new attempt index, so the batch limits can change
            // between retries.
            bool changeCacheCountAndCount = false;
            var maxRows = ReplicationConstants.MaxRecords;
            var maxRowToFetchFromSql = maxRows;

            // Set from IsDisposeAndCloseConection in the catch and handed by ref to
            // DisposeConnection in the finally, which decides how the client is released.
            bool isError = false;
            // Declared outside the loop so ThrowIfExceptionSet after the loop receives the number
            // of attempts made.
            int index = 0;

            // Holds the exception of the latest failed attempt; it is reset at the start of each
            // attempt, so a later successful attempt leaves nothing to rethrow.
            Exception temp = null;

            // At most five attempts; a finished attempt leaves through the break after the batch
            // loop, and a swallowed exception moves on to the next attempt.
            for (; index < 5; index++)
            {
                // Declared per attempt so the finally block can clear exactly what this attempt
                // built, even if CreateCacheTable or Initialize failed.
                List<ICacheTable> cacheTables = null;
                Dictionary<string, List<object>> parentObjects = null;
                WCFClientChannel<IClientCacheManager> svr = null;
                try
                {
                    temp = null;
                    // A fresh client per attempt, since the previous one is released in the
                    // finally block.
                    svr = WCFConnectionCache.GetClient<IClientCacheManager>(GetServerURI());


                    // On the first attempt MaxRows sets both maxRows and, by ref,
                    // maxRowToFetchFromSql; later attempts keep the previous values unless the
                    // fault handler asked for a change.
                    if (index == 0 || changeCacheCountAndCount)
                        maxRows = MaxRows(tableName, index, ref maxRowToFetchFromSql);

                    // If the key list is empty on a retry, the loop ends with temp cleared, so
                    // ThrowIfExceptionSet has nothing to throw.
                    if (objectValues.Count <= 0)
                        break;

                    string machineName = string.Empty;
                    // Produces the cache table definitions, the parent key lists and the machine
                    // name that Initialize needs, so it must run before Initialize.
                    CreateCacheTable(cacheMachineUid, isUpload, tableName, keyColumn, selectByColumn, objectValues, itemToProcess, ctvsResults, out machineName, out cacheTables, out parentObjects);

                    long pkToSearchFrom = (long)-1;
                    // Initialize must come before SetMaxRows and GetCacheTableData; its returned
                    // value is kept only for the RawAttachment anchor below.
                    pkToSearchFrom = WCFConnectionCache.Invoke<IClientCacheManager, long>(service => service.Initialize(_servers.MasterServer.PrmDatabase, machineName, cacheTables.ToArray(), parentObjects), svr);
                    WCFConnectionCache.Invoke<IClientCacheManager>(service => service.SetMaxRows(maxRows, maxRowToFetchFromSql), svr);

                    // One iteration per batch; leaves only when GetCacheTableData reports the last
                    // batch or an exception escapes to the retry handler.
                    while (true)
                    {
                        // Declared here so the finally block can clear the batch even when
                        // processing throws.
                        List<ICacheTableValues> ctvs = null;
                        try
                        {
                            object lastCopiedObject = null;
                            long? totalCopiedSoFar = null;
                            DateTime? lastSyncDate = null;

                            // The out argument is written to the captured local ctvs, so the batch
                            // is available after Invoke returns.
                            var isLastBatch = WCFConnectionCache.Invoke<IClientCacheManager, bool>(service => service.GetCacheTableData(out ctvs), svr);

                            // Reads the last copied object, the running total and the last sync
                            // date from the batch; !isLastBatch tells it whether more batches
                            // follow.
                            ClientCacheManagerUtil.LastCopiedObject(tableName, !isLastBatch, ctvs, out lastCopiedObject, out totalCopiedSoFar, out lastSyncDate);

                            // For a RawAttachment download, the Initialize result is stored as the
                            // new received anchor once, on the first batch that holds rows for
                            // that table; the HasValue check prevents later batches or attempts
                            // from overwriting it.
                            if (!isUpload && tableName.Equals("RawAttachment"))
                            {
                                if (!IsNewSyncReceivedAnchor_RawAttachmentInit.HasValue)
                                {
                                    var ctv = ctvs.FirstOrDefault(s => s.TableName.Equals(tableName));
                                    if (ctv != null && ctv.Values.Count > 0)
                                    {
                                        NewSyncReceivedAnchor_RawAttachment = pkToSearchFrom;
                                        IsNewSyncReceivedAnchor_RawAttachmentInit = true;
                                    }
                                }
                            }
                            // In retry-on-error mode the raw batch is only appended to
                            // ctvsResults, with no foreign key or dependency walk.
                            if (RetrieveDataForRetryOnError != null && RetrieveDataForRetryOnError.Value)
                            {
                                ClientCacheManagerUtil.StoreResults(ctvs, ctvsResults);
                            }
                            else
                            {
                                // Guid.Empty is passed because this path works from a list of key
                                // values rather than a single object; GetChanges moves the batch
                                // into ctvsResults and recursively adds referenced parent rows.
                                GetChanges(cacheMachineUid
                                    , isUpload
                                    , tableName
                                    , keyColumn
                                    , selectByColumn
                                    , System.Guid.Empty
                                    , followAdminTables
                                    , depth
                                    , itemToProcess
                                    , joinHistoryVisited
                                    , lastCopiedObject
                                    , ctvs
                                    , ctvsResults);

                                // Checked after GetChanges so that the keys collected from
                                // ctvsResults include the rows just added.
                                if (WalkNonAdminTableDependency(_dbContext, cacheMachineUid, isUpload, tableName, keyColumn, objectValues))
                                {
                                    Hashtable mtables = new Hashtable();
                                    // Keys found in the gathered rows come first, then the input
                                    // values not already among them; the second GetKeyValues call
                                    // also fills mtables, which GetTablesToProcess and GetChanges
                                    // use below.
                                    var keyValuesIncludingParsentCtvs = GetKeyValues(tableName, keyColumn, ctvsResults);
                                    keyValuesIncludingParsentCtvs.AddRange(objectValues.Except(keyValuesIncludingParsentCtvs).ToArray());
                                    keyValuesIncludingParsentCtvs = GetKeyValues(tableName, keyColumn, keyValuesIncludingParsentCtvs, mtables);

                                    // Builds the non-admin dependent tables with their key values,
                                    // then GetChanges fetches their rows into the same
                                    // ctvsResults.
                                    var tablesToProcess = GetTablesToProcess(_dbContext, cacheMachineUid, isUpload, tableName, keyColumn, keyValuesIncludingParsentCtvs, mtables);
                                    GetChanges(cacheMachineUid, isUpload, mtables, tablesToProcess, ctvsResults);

                                    // Runs after all dependent rows are in, so it sees the full
                                    // result set of the batch.
                                    ClientCacheManagerUtil.FinalizeAttachmentForUpload(ctvsResults);
                                }
                            }

                            // ctvsResults is cleared in a finally after the event, so each batch's
                            // rows are emptied even if a handler throws; without a subscriber the
                            // rows stay in ctvsResults across batches.
                            if (SyncTableEvent != null)
                            {
                                try
                                {
                                    OnSyncTableEvent(cacheMachineUid
                                        , isUpload
                                        , ProcessSyncReceivedAnchor.Value
                                        , lastCopiedObject
                                        , totalCopiedSoFar
                                        , lastSyncDate
                                        , updateFilter
                                        , ctvsResults);
                                }
                                finally
                                {
                                    ClientCacheManagerUtil.ClearResults(ctvsResults);
                                }
                            }

                            // Ends the batch loop; the break after it then ends the retry loop.
                            if (isLastBatch) break;
                        }
                        catch (Exception ex)
                        {
                            // Logged here and rethrown so the outer catch can decide whether to
                            // retry.
                            Logging.LogException(Logger, ErrorMessage, ex);
                            throw;
                        }
                        finally
                        {
                            // Clears the batch list whether the batch succeeded or failed.
                            ClientCacheManagerUtil.ClearResults(ctvs);
                        }
                    }

                    // All batches were read, so no further attempt is made.
                    break;
                }//retry for WCF faulted exception.
                catch (Exception ex)
                {
                    // Kept for the finally block; the exception itself is stored in temp and
                    // swallowed unless IsCommunicationFaultedException says to rethrow it
                    // immediately.
                    isError = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    temp = ex;

                    //For wcf communication exceptions.
                    if (ReplicationExceptionUtil.IsCommunicationFaultedException(ex, index, ref changeCacheCountAndCount))
                        throw;
                }
                finally
                {
                    // DisposeConnection returns the value to keep in svr and may reset isError
                    // through ref.
                    svr = ReplicationUtilities.DisposeConnection(svr, ref isError);

                    // Cleared at the end of each attempt so the next attempt starts from
                    // definitions rebuilt by CreateCacheTable.
                    if (cacheTables != null)
                    {
                        for (int i = 0; i < cacheTables.Count; i++)
                        {
                            ICacheTable item = cacheTables.ElementAt(i);
                            if (item != null)
                            {
                                item = null;
                            }
                        }
                        cacheTables.Clear();
                        cacheTables = null;
                    }

                    // Each inner key list is emptied before the dictionary itself.
                    if (parentObjects != null)
                    {
                        foreach (var kv in parentObjects)
                        {
                            kv.Value.Clear();
                        }
                        parentObjects.Clear();
                        parentObjects = null;
                    }
                }
            }

            //All the exceptions will be swallowed by the dispose, so do it manually
            ReplicationExceptionUtil.ThrowIfExceptionSet(GetType().ToString(), index, temp, Logger);
        }

        /// <summary>
        /// Uploads rows for a single object through a local ClientCacheManager on _dbContext
        /// instead of WCF, with the same retry, batch and event sequence as the download path.
        /// </summary>
        protected void GetDataViaSyncTask_Upload(System.Guid cacheMachineUid
            , bool isUpload
            , string tableName
            , string keyColumn
            , string selectByColumn
            , Guid objectUid
            , string objectDetailXML
            , bool followAdminTables
            , int depth
            , IReplicationRelation itemToProcess
            , Dictionary<string, bool> joinHistoryVisited
            , List<ICacheTableValues> ctvsResults)
        {
            // Set by IsCommunicationFaultedException through ref; when true, the next attempt
            // recomputes the row limits with MaxRows.
            bool changeCacheCountAndCount = false;
            var maxRows = ReplicationConstants.MaxRecords;
            var maxRowToFetchFromSql = maxRows;

            // Kept outside the loop so ThrowIfExceptionSet gets the attempt count.
            int index = 0;
            Exception temp = null;

            // Up to five attempts; a successful pass through all batches breaks out.
            for (; index < 5; index++)
            {
                List<ICacheTable> cacheTables = null;
                Dictionary<string, List<object>> parentObjects = null;
                try
                {
                    // Cleared so only a failure of the latest attempt is rethrown at the end.
                    temp = null;

                    if (index == 0 || changeCacheCountAndCount)
                        maxRows = MaxRows(tableName, index, ref maxRowToFetchFromSql);

                    string machineName = string.Empty;
                    // This CreateCacheTable overload takes the single objectUid instead of a key
                    // list.
                    CreateCacheTable(cacheMachineUid, isUpload, tableName, keyColumn, selectByColumn, objectUid, itemToProcess, ctvsResults, out machineName, out cacheTables, out parentObjects);

                    // The manager is disposed at the end of each attempt, including a failed one,
                    // so a retry builds a new one.
                    using (ClientCacheManager cacheMgr = new ClientCacheManager())
                    {
                        long pkToSearchFrom = (long)-1;
                        // Initialize, then SetMaxRows, must precede the first GetCacheTableData
                        // call.
                        pkToSearchFrom = cacheMgr.Initialize(_dbContext, machineName, cacheTables.ToArray(), parentObjects);
                        cacheMgr.SetMaxRows(maxRows, maxRowToFetchFromSql);

                        while (true)
                        {
                            List<ICacheTableValues> ctvs = null;
                            try
                            {
                                object lastCopiedObject = null;
                                long? totalCopiedSoFar = null;
                                DateTime? lastSyncDate = null;

                                // Each call returns one batch in ctvs and true when no batch
                                // follows.
                                bool isLastBatch = cacheMgr.GetCacheTableData(out ctvs);
                                ClientCacheManagerUtil.LastCopiedObject(tableName, !isLastBatch, ctvs, out lastCopiedObject, out totalCopiedSoFar, out lastSyncDate);

                                // In retry-on-error mode the batch is stored as it stands, without
                                // following foreign keys or dependencies.
                                if (RetrieveDataForRetryOnError != null && RetrieveDataForRetryOnError.Value)
                                {
                                    ClientCacheManagerUtil.StoreResults(ctvs, ctvsResults);
                                }
                                else
                                {
                                    // objectUid is passed through here, unlike the list-based
                                    // paths, which pass Guid.Empty.
                                    GetChanges(cacheMachineUid
                                        , isUpload
                                        , tableName
                                        , keyColumn
                                        , selectByColumn
                                        , objectUid
                                        , followAdminTables
                                        , depth
                                        , itemToProcess
                                        , joinHistoryVisited
                                        , lastCopiedObject
                                        , ctvs
                                        , ctvsResults);

                                    // This overload checks the dependency walk for the single
                                    // objectUid.
                                    if (WalkNonAdminTableDependency(_dbContext, cacheMachineUid, isUpload, tableName, keyColumn, objectUid))
                                    {
                                        Hashtable mtables = new Hashtable();
                                        var keyValuesIncludingParsentCtvs = GetKeyValues(tableName, keyColumn, ctvsResults);
                                        // The object's own key is added only when it is not
                                        // already among the gathered keys, so it appears once.
                                        if (!keyValuesIncludingParsentCtvs.Exists(s => s.Equals(objectUid)))
                                            keyValuesIncludingParsentCtvs.Add(objectUid);

                                        // Fills mtables with the tables reached from these keys,
                                        // which GetTablesToProcess and GetChanges read next.
                                        keyValuesIncludingParsentCtvs = GetKeyValues(tableName, keyColumn, keyValuesIncludingParsentCtvs, mtables);

                                        var tablesToProcess = GetTablesToProcess(_dbContext, cacheMachineUid, isUpload, tableName, keyColumn, keyValuesIncludingParsentCtvs, mtables);
                                        GetChanges(cacheMachineUid, isUpload, mtables, tablesToProcess, ctvsResults);

                                        ClientCacheManagerUtil.FinalizeAttachmentForUpload(ctvsResults);
                                    }
                                }

                                // Upload passes an empty update filter to the event; ctvsResults
                                // is still cleared after the handler runs.
                                if (SyncTableEvent != null)
                                {
                                    try
                                    {
                                        OnSyncTableEvent(cacheMachineUid
                                            , isUpload
                                            , ProcessSyncReceivedAnchor.Value
                                            , lastCopiedObject
                                            , totalCopiedSoFar
                                            , lastSyncDate
                                            , string.Empty
                                            , ctvsResults);
                                    }
                                    finally
                                    {
                                        ClientCacheManagerUtil.ClearResults(ctvsResults);
                                    }
                                }

                                // The last batch ends the loop; the break after the using block
                                // ends the retries.
                                if (isLastBatch) break;
                            }
                            catch (Exception ex)
                            {
                                // Logged and rethrown to the retry handler around the attempt.
                                Logging.LogException(Logger, ErrorMessage, ex);
                                throw;
                            }
                            finally
                            {
                                // The batch list is cleared even when processing threw.
                                ClientCacheManagerUtil.ClearResults(ctvs);
                            }
                        }
                    }

                    break;
                }//retry for WCF faulted exception.
                catch (Exception ex)
                {
                    // No connection state is kept here, unlike the download path, since the
                    // manager is local and disposed by the using block.
                    temp = ex;

                    //For wcf communication exceptions
                    if (ReplicationExceptionUtil.IsCommunicationFaultedException(ex, index, ref changeCacheCountAndCount))
                        throw;
                }
                finally
                {
                    // Definitions and parent keys from this attempt are cleared before the next
                    // one.
                    if (cacheTables != null)
                    {
                        for (int i = 0; i < cacheTables.Count; i++)
                        {
                            ICacheTable item = cacheTables.ElementAt(i);
                            if (item != null)
                            {
                                item = null;
                            }
                        }
                        cacheTables.Clear();
                        cacheTables = null;
                    }
                    if (parentObjects != null)
                    {
                        foreach (var kv in parentObjects)
                        {
                            kv.Value.Clear();
                        }
                        parentObjects.Clear();
                        parentObjects = null;
                    }
                }
            }

            // Passes the attempt count and the last swallowed exception, if any, to
            // ThrowIfExceptionSet.
            ReplicationExceptionUtil.ThrowIfExceptionSet(this.GetType().ToString(), index, temp, Logger);
        }


        /// <summary>
        /// Uploads rows keyed by a list of values through a local ClientCacheManager; it matches
        /// the single-object overload except for how keys are passed and merged.
        /// </summary>
        protected void GetDataViaSyncTask_Upload(System.Guid cacheMachineUid
            , bool isUpload
            , string tableName
            , string keyColumn
            , string selectByColumn
            , List<object> objectValues
            , bool followAdminTables
            , int depth
            , IReplicationRelation itemToProcess
            , Dictionary<string, bool> joinHistoryVisited
            , List<ICacheTableValues> ctvsResults)
        {
            // An empty key list returns before any cache manager is created.
            if (objectValues.Count <= 0)
                return;

            // Lets the fault handler ask for new row limits on the next attempt.
            bool changeCacheCountAndCount = false;
            var maxRows = ReplicationConstants.MaxRecords;
            var maxRowToFetchFromSql = maxRows;

            int index = 0;
            Exception temp = null;

            // Up to five attempts, each building its own cache tables and manager.
            for (; index < 5; index++)
            {
                List<ICacheTable> cacheTables = null;
                Dictionary<string, List<object>> parentObjects = null;
                try
                {
                    temp = null;

                    if (index == 0 || changeCacheCountAndCount)
                        maxRows = MaxRows(tableName, index, ref maxRowToFetchFromSql);

                    string machineName = string.Empty;
                    CreateCacheTable(cacheMachineUid, isUpload, tableName, keyColumn, selectByColumn, objectValues, itemToProcess, ctvsResults, out machineName, out cacheTables, out parentObjects);
                    // Disposed at the end of every attempt, whether it succeeded or not.
                    using (ClientCacheManager cacheMgr = new ClientCacheManager())
                    {
                        long pkToSearchFrom = (long)-1;
                        // Must run before SetMaxRows and the batch loop.
                        pkToSearchFrom = cacheMgr.Initialize(_dbContext, machineName, cacheTables.ToArray(), parentObjects);
                        cacheMgr.SetMaxRows(maxRows, maxRowToFetchFromSql);

                        while (true)
                        {
                            List<ICacheTableValues> ctvs = null;
                            try
                            {
                                object lastCopiedObject = null;
                                long? totalCopiedSoFar = null;
                                DateTime? lastSyncDate = null;

                                // Reads one batch; true marks the final batch.
                                bool isLastBatch = cacheMgr.GetCacheTableData(out ctvs);
                                ClientCacheManagerUtil.LastCopiedObject(tableName, !isLastBatch, ctvs, out lastCopiedObject, out totalCopiedSoFar, out lastSyncDate);
                                // Retry-on-error mode copies the batch as is into ctvsResults.
                                if (RetrieveDataForRetryOnError != null && RetrieveDataForRetryOnError.Value)
                                {
                                    ClientCacheManagerUtil.StoreResults(ctvs, ctvsResults);
                                }
                                else
                                {
                                    // Guid.Empty because the keys come from objectValues, not a
                                    // single object.
                                    GetChanges(cacheMachineUid
                                        , isUpload
                                        , tableName
                                        , keyColumn
                                        , selectByColumn
                                        , System.Guid.Empty
                                        , followAdminTables
                                        , depth
                                        , itemToProcess
                                        , joinHistoryVisited
                                        , lastCopiedObject
                                        , ctvs
                                        , ctvsResults);

                                    // The dependency walk is checked for the whole key list.
                                    if (WalkNonAdminTableDependency(_dbContext, cacheMachineUid, isUpload, tableName, keyColumn, objectValues))
                                    {
                                        Hashtable mtables = new Hashtable();
                                        var keyValuesIncludingParsentCtvs = GetKeyValues(tableName, keyColumn, ctvsResults);
                                        // Input values not already found in the gathered rows are
                                        // appended, so each key is listed once before mtables is
                                        // filled.
                                        keyValuesIncludingParsentCtvs.AddRange(objectValues.Except(keyValuesIncludingParsentCtvs).ToArray());
                                        keyValuesIncludingParsentCtvs = GetKeyValues(tableName, keyColumn, keyValuesIncludingParsentCtvs, mtables);

                                        var tablesToProcess = GetTablesToProcess(_dbContext, cacheMachineUid, isUpload, tableName, keyColumn, keyValuesIncludingParsentCtvs, mtables);
                                        GetChanges(cacheMachineUid, isUpload, mtables, tablesToProcess, ctvsResults);

                                        ClientCacheManagerUtil.FinalizeAttachmentForUpload(ctvsResults);
                                    }
                                }

                                if (SyncTableEvent != null)
                                {
                                    try
                                    {
                                        // An empty update filter is passed on upload, and
                                        // ctvsResults is cleared after the handler in the finally.
                                        OnSyncTableEvent(cacheMachineUid
                                            , isUpload
                                            , ProcessSyncReceivedAnchor.Value
                                            , lastCopiedObject
                                            , totalCopiedSoFar
                                            , lastSyncDate
                                            , string.Empty
                                            , ctvsResults);
                                    }
                                    finally
                                    {
                                        ClientCacheManagerUtil.ClearResults(ctvsResults);
                                    }
                                }

                                if (isLastBatch) break;
                            }
                            catch (Exception ex)
                            {
                                Logging.LogException(Logger, ErrorMessage, ex);
                                throw;
                            }
                            finally
                            {
                                ClientCacheManagerUtil.ClearResults(ctvs);
                            }
                        }
                    }
                    break;
                }//retry for WCF faulted exception.
                catch (Exception ex)
                {
                    temp = ex;
                    //For wcf communication exceptions
                    if (ReplicationExceptionUtil.IsCommunicationFaultedException(ex, index, ref changeCacheCountAndCount))
                        throw;
                }
                finally
                {
                    if (cacheTables != null)
                    {
                        for (int i = 0; i < cacheTables.Count; i++)
                        {
                            ICacheTable item = cacheTables.ElementAt(i);
                            if (item != null)
                            {
                                item = null;
                            }
                        }
                        cacheTables.Clear();
                        cacheTables = null;
                    }
                    if (parentObjects != null)
                    {
                        foreach (var kv in parentObjects)
                        {
                            kv.Value.Clear();
                        }
                        parentObjects.Clear();
                        parentObjects = null;
                    }
                }
            }

            // The last swallowed exception, if any, is passed to ThrowIfExceptionSet with the
            // attempt count.
            ReplicationExceptionUtil.ThrowIfExceptionSet(GetType().ToString(), index, temp, Logger);
        }

        /// <summary>
        /// Loads rows for one table into ctvsResults, moves them into ctvsResults_All, then
        /// recurses into each replicable parent table referenced by foreign key. ctvsResults is
        /// cleared after the move even if loading throws, so only ctvsResults_All keeps rows.
        /// </summary>
        protected void GetChanges(System.Guid cacheMachineUid
            , bool isUpload
            , string tableName
            , string keyColumn
            , string selectByColumn
            , Guid objectUid
            , bool followAdminTables
            , int depth
            , IReplicationRelation itemToProcess
            , Dictionary<string, bool> joinHistoryVisited
            , object lastCopiedObject
            , List<ICacheTableValues> ctvsResults
            , List<ICacheTableValues> ctvsResults_All)
        {
            // Stays 0 when BulkSelectForRootDependentTable returns 0, in which case no foreign
            // keys are followed.
            int index = 0;
            try
            {
                //if table is not self referencing, select all from this table
                if (depth > 1)
                {
                    index = BulkSelectForRootDependentTable(cacheMachineUid, isUpload, tableName, keyColumn, itemToProcess, ctvsResults);
                }
                else //if table is self referencing, first select a few rows which has parentID = null, next if there are more, keep on selecting parentID = null until all parents are null, then select parentUid = rootUid (optional),then children
                {
                    BulkSelectForRootSelfReferences(cacheMachineUid, isUpload, tableName, keyColumn, ctvsResults, ctvsResults_All);
                    index = 1;
                }
                ClientCacheManagerUtil.StoreResults(ctvsResults, ctvsResults_All);
            }
            finally
            {
                ClientCacheManagerUtil.ClearResults(ctvsResults);
            }

            if (index > 0)
            {
                // Parsed as !isUpload || (flag set and true): downloads follow foreign keys
                // always, uploads only in retry-on-error mode. For example, an upload with
                // RetrieveDataForRetryOnError null stops here.
                if (!isUpload ||
                    RetrieveDataForRetryOnError != null && RetrieveDataForRetryOnError.Value)
                {
                    // Foreign keys are followed only when ctvsResults_All holds rows of this
                    // table.
                    if (ClientCacheManagerUtil.ContainsData(tableName, ctvsResults_All))
                    {
                        List<string> fkColumns = new List<string>();
                        List<string> fkTableNames = new List<string>();
                        List<string> pkColumns = new List<string>();
                        // Fills three parallel lists, so entry i of each describes the same
                        // foreign key.
                        ReplicationUtil.DBInfo.GetForeignKeys(tableName, fkColumns, fkTableNames, pkColumns);

                        // Collects one relation per referenced table that still needs rows; each
                        // is visited in the loop below.
                        List<ReplicationRelation> tablesToProcess = new List<ReplicationRelation>();
                        // Self-referencing columns are skipped below because
                        // BulkSelectForRootSelfReferences handles them.
                        var selfReferences = ReplicationUtil.DBInfo.GetSelfReferences(tableName);

                        for (int i = 0; i < fkColumns.Count; i++)
                        {
                            //Check is replicable table
                            if (ReplicationUtil.IsTableReplicable(fkTableNames[i]) == false)
                                continue;

                            // With followAdminTables false, admin tables are left out of the walk.
                            if (!followAdminTables)
                            {
                                //check is admin table
                                if (IsAdminTable(cacheMachineUid, fkTableNames[i]) == true)
                                    continue;
                            }

                            if (selfReferences.Exists(s => s.Equals(fkColumns[i]))) continue;

                            // Foreign key values of this table minus the primary keys of the
                            // referenced table already gathered; e.g. FK values {A, B, C} with the
                            // parent holding {B} gives {A, C}.
                            List<object> fkValues = GetKeyValues(tableName, fkColumns[i], ctvsResults_All).Except(GetKeyValues(fkTableNames[i], pkColumns[i], ctvsResults_All)).Distinct().ToList();

                            // Nothing is queued when every referenced row is already gathered.
                            if (fkValues.Count > 0)
                            {
                                // Adds or extends the relation for the referenced table with these
                                // key values.
                                AddToProcessQueue(fkTableNames[i], pkColumns[i], tableName, fkColumns[i], fkValues, tablesToProcess, ctvsResults_All);

                                // Carries the content size limit of the current relation over to
                                // the queued parent relation.
                                CopyContentSizeLimitAttribute(tableName, fkColumns[i], fkTableNames[i], pkColumns[i], itemToProcess, tablesToProcess);
                            }
                        }

                        //Recrusion
                        foreach (var rtable in tablesToProcess)
                        {
                            //each recrusive visited tables must be list<ICacheTableValues> to merge result better!!!
                            List<ICacheTableValues> ctvsResults2 = new List<ICacheTableValues>();
                            // depth + 1 makes the nested call use BulkSelectForRootDependentTable;
                            // the new empty list keeps each level's rows apart until they are
                            // merged into ctvsResults_All.
                            GetChanges(cacheMachineUid
                                , isUpload
                                , rtable.FKTableName
                                , rtable.FKColumn
                                , string.Empty
                                , System.Guid.Empty
                                , followAdminTables
                                , depth + 1
                                , rtable
                                , joinHistoryVisited
                                , lastCopiedObject
                                , ctvsResults2
                                , ctvsResults_All);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes delete records from ctvsResults as XML and removes them from the lists, then
        /// validates them when any were written. Non-delete rows stay for the caller.
        /// </summary>
        protected string WriteDeleteAndMergeXml(System.Guid cacheMachineUid
            , bool isUpload
            , List<ICacheTableValues> ctvsResults)
        {
            // Returned unchanged when there is nothing to write.
            string changes = string.Empty;
            // Returns early when the list is null, empty or holds no DELETE value, so no XML is
            // built.
            if (ctvsResults == null || ctvsResults.Count() <= 0 || !ctvsResults.SelectMany(s => s.Values).Any(s => s.Operation.Equals(ChangeValueOperations.DELETE))) return changes;

            // Lists emptied of deletes are collected here and removed after writing.
            List<ICacheTableValues> ctvsToRemove = new List<ICacheTableValues>();

            using (StringWriter sw = new StringWriter())
            using (XmlTextWriter tw = new XmlTextWriter(sw))
            {
                // The elements are root, then DeleteItem, holding one object element per delete.
                tw.WriteStartElement("root");
                tw.WriteStartElement("DeleteItem");

                // Stays false when nothing is written, e.g. in retry-on-error mode or when every
                // upload delete has a change context; the result is then empty.
                bool isDirty = false;

                // similar row position sorting to ServerSyncQueueHelper.FilterValidTableRecordGeneric
                // because in delete, we go backwards and find max index position of a deleted value in an unchanged
                // in upload, values are going from updated to unchanged, so unchanged to be read before the deleted, causing a mismatch

                // revert to original direction for delete records, to not interfere with non-delete record
                if (RetrieveDataForRetryOnError == null || RetrieveDataForRetryOnError.Value == false)
                {
                    // Walks the list from last to first.
                    for (int i = ctvsResults.Count - 1; i >= 0; i--)
                    {
                        var ctv = ctvsResults[i];

                        // Selects the values whose operation is in the delete set, which can be
                        // more than the DELETE check above.
                        var deleteds = ClientCacheManagerUtil.GetIChangeValues(ClientCacheManagerUtil._DeleteChangeValueOperations, ctv);

                        if (deleteds.Count > 0)
                        {
                            // Duplicates are written once, but every selected value is removed
                            // below.
                            var validDeleteds = deleteds.Distinct().ToList();
                            foreach (var changeValue in validDeleteds)
                            {
                                // Upload deletes that have a change context are not written, yet
                                // they are still removed from the list below.
                                if (isUpload && !string.IsNullOrEmpty(changeValue.ChangeContext))
                                    continue;

                                // Written as -1 when the value has no change version.
                                long chv = -1;
                                if (changeValue.ChangeVersion != null)
                                    chv = changeValue.ChangeVersion.Value;

                                isDirty = true;

                                tw.WriteStartElement("object");

                                tw.WriteStartElement("table");
                                tw.WriteAttributeString("name", ctv.TableName);
                                // The column name comes from DBInfo and the value from the first
                                // key in ReplicationConfigUtil; both use index 0, so only the
                                // first primary key column is written.
                                tw.WriteAttributeString("column", DBInfo.GetPrimaryKey(ctv.TableName)[0]);
                                tw.WriteAttributeString("value", ClientCacheManagerUtil.ColumnValue(ctv.TableName, ReplicationConfigUtil.GetPrimaryKeyColumns(ctv.TableName)[0], changeValue).ToString());
                                tw.WriteAttributeString("LastSyncReceivedAnchor", chv.ToString());
                                // Every entry gets the empty Guid as its queue id.
                                tw.WriteAttributeString("ReplicationQueueUid", Guid.Empty.ToString());
                                tw.WriteEndElement();
                                tw.WriteEndElement();
                            }

                            // Removing after the write loop avoids changing ctv.Values while
                            // iterating validDeleteds.
                            foreach (var item in deleteds)
                            {
                                ctv.Values.Remove(item);
                            }

                            // A list left with no values is dropped from ctvsResults after the
                            // writer closes.
                            if (ctv.Values.Count <= 0)
                            {
                                ctvsToRemove.Add(ctv);
                            }
                        }
                    }
                }

                // Closes DeleteItem and root; Close flushes the writer before the string is read.
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.Close();

                // Without a written entry the method returns an empty string instead of an empty
                // root element.
                changes = isDirty ? sw.ToString() : string.Empty;
            }

            foreach (var ctv in ctvsToRemove)
            {
                ctvsResults.Remove(ctv);
            }

            // ValidateDeletedItems runs only when the XML holds at least one entry.
            if (!string.IsNullOrEmpty(changes))
            {
                //validate delete from upload
                ValidateDeletedItems(cacheMachineUid, isUpload, changes);
            }
            return changes;
        }

        /// <summary>
        /// Gives the next status for a failed queue job. For DOWNLOAD: WAITING or FAILED becomes
        /// PERM_FAILED, PERM_FAILED becomes IGNORE and IGNORE becomes DELETE; any other status or
        /// action gives DELETE.
        /// </summary>
        protected ReplicationQueueStatus GetNextFailedStatus(PRMReplicationUtil ru, IDBContext localDatabase, Guid cacheMachineUid, string tableName, Guid objectUid, ReplicationQueueAction jobAction, ReplicationQueueStatus jobStatus, ref DateTime lastSyncDate)
        {
            ReplicationQueueStatus jobStatusVal = ReplicationQueueStatus.DELETE;

            //ignore [PERM_FAILED]/DELETE => just delete the ad;
            if (jobAction == ReplicationQueueAction.DOWNLOAD)
            {
                switch (jobStatus)
                {
                    case ReplicationQueueStatus.WAITING:
                    case ReplicationQueueStatus.FAILED:
                        jobStatusVal = ReplicationQueueStatus.PERM_FAILED;
                        break;
                    case ReplicationQueueStatus.PERM_FAILED:
                        // Short-circuit: AdminTables is queried only for a valid object. An
                        // invalid object, or a table missing from the admin tables, resets
                        // lastSyncDate through ref to the first install date.
                        if (IsObjectValid(objectUid) == false ||
                            false == ru.AdminTables(localDatabase, cacheMachineUid).ContainsKey(tableName))
                                lastSyncDate = ru.FirstInstallDate;

                        jobStatusVal = ReplicationQueueStatus.IGNORE;
                        break;
                    case ReplicationQueueStatus.IGNORE:
                        jobStatusVal = ReplicationQueueStatus.DELETE;
                        break;
                }
            }
            return jobStatusVal;
        }

        /// <summary>
        /// Returns the dependent tables of a non-admin table with key values set from keyValues;
        /// any other table gets an empty list.
        /// </summary>
        protected List<ReplicationRelation> GetTablesToProcess(IDBContext dbContext, System.Guid cacheMachineUid, bool isUpload, string tableName, string keyColumn, List<object> keyValues, Hashtable visited)
        {
            List<ReplicationRelation> tablesToProcess = new List<ReplicationRelation>();

            if (IsNonAdminTable(tableName))
            {
                // The relation list for a table is built once and kept in _tablesToReplicate for
                // later calls.
                if (_tablesToReplicate.ContainsKey(tableName) == false)
                {
                    // The list built here is a separate instance stored in the cache, so AddRange
                    // below copies each entry once.
                    List<ReplicationRelation> cachedTables = new List<ReplicationRelation>();
                    GetTablesToProcess(dbContext, cacheMachineUid, isUpload, tableName, keyColumn, cachedTables);
                    _tablesToReplicate.Add(tableName, cachedTables);
                }

                if (_tablesToReplicate.ContainsKey(tableName))
                {
                    // The KeyValues lists cleared next belong to the cached entries, so values
                    // from an earlier call do not carry over into this one.
                    tablesToProcess.AddRange(_tablesToReplicate[tableName]);
                    //there is a hidden assumption that at the time we've read keyvalue from tables, we've already got all the keyvalue from all tables
                    tablesToProcess.ForEach(s => s.KeyValues.Clear());
                    // Assigns keyValues to the relations that hang off this table, using visited
                    // to track tables already reached.
                    SetKeyValues(tableName, keyColumn, keyValues, tablesToProcess, visited);

                    string upcastTo = "";
                    string upcastToPrimaryID = "";
                    // Fills upcastTo and upcastToPrimaryID through ref when the table inherits
                    // from a parent table.
                    bool upcastByInheritance = DBInfo.GetUpcastToParentTable(tableName, ref upcastTo, ref upcastToPrimaryID);
                    if (upcastByInheritance)
                    {
                        // The same keys are also set on relations of the parent table, keyed by
                        // its primary column.
                        SetKeyValues(upcastTo, upcastToPrimaryID, keyValues, tablesToProcess, visited);
                    }
                }
            }
            // The list holds the cached relations with this call's key values.
            return tablesToProcess;
        }
    }
}
