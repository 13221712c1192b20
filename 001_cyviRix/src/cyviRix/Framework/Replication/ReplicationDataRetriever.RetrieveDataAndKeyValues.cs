/*
 * Pulls change rows for replication tables from a cache manager and collects them into
 * ICacheTableValues result lists. The download path talks to the manager remotely over a WCF
 * channel, while the upload path uses an in-process ClientCacheManager. Each fetch follows the
 * same order: Initialize with the cache table definitions and parent key filters, which yields a
 * sync version, then SetMaxRows, then GetCacheTableData until it returns true, with up to five
 * attempts and ReplicationExceptionUtil deciding when a failure must propagate. The RetrieveData
 * overloads build one CacheTable for a single object or for pages of up to 500 key values, and
 * they return the table's row count. The remaining helpers drive graph traversal: they decide
 * whether a table should be followed, merge keys into ReplicationRelation entries, and track
 * "table_column:value" strings in a Hashtable so each key is processed once.
 */
using ApplicationServer.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Net;
using cyviRix.FrameworkBO.Replication;
using log4net;
using Neo.Core.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Xml;

namespace cyviRix.Framework.Replication
{
    public abstract partial class ReplicationDataRetriever : IReplicationDataRetriever
    {
        /// <summary>
        /// Fetches rows over a WCF channel to the server at GetServerURI, making up to five
        /// attempts. Every batch is appended to ctvsResults, and the sync version returned by
        /// Initialize is written back through current_sync_version.
        /// </summary>
        protected void GetDataViaSyncTask_Download(
            IDBContext dbContext,
            List<string> filterNames,
            List<ICacheTable> cacheTables,
            Dictionary<string, List<object>> parentObjects,
            ref long current_sync_version,
            List<ICacheTableValues> ctvsResults)
        {
            string machineName = Environment.MachineName;
            // Set by IsCommunicationFaultedException when a failure calls for a reconnect; on the
            // next attempt it forces the row limits to be recomputed.
            bool attRawReconnect = false;
            // Both limits start at ReplicationConstants.MaxRecords; MaxRows returns the new
            // maxRows and writes maxRowToFetchFromSql through its ref parameter.
            int maxRows = ReplicationConstants.MaxRecords;
            int maxRowToFetchFromSql = maxRows;
            // Set in the catch block from IsDisposeAndCloseConection and passed by ref to
            // DisposeConnection, so the finally block knows whether the failed attempt requires
            // the channel to be disposed and closed.
            bool disposing = false;
            // Each iteration is one attempt: success ends the loop with break, and a failure
            // either rethrows or falls through to the next attempt with a new client.
            for (int i = 0; i < 5; i++)
            {
                WCFClientChannel<IClientCacheManager> clientSync = null; 
                try
                {
                    // A client is taken from WCFConnectionCache on every attempt, because the
                    // finally block hands the previous one to DisposeConnection.
                    clientSync = WCFConnectionCache.GetClient<IClientCacheManager>(GetServerURI(), null, null, true);
                    // Row limits are computed only on the first attempt or after a reconnect
                    // request, so a plain retry keeps the previous limits. Only the first cache
                    // table's name is used.
                    if (i == 0 || attRawReconnect)
                    {
                        ICacheTable cacheTable = cacheTables.FirstOrDefault();
                        if (cacheTable != null)
                        {
                            maxRows = MaxRows(cacheTable.TableName, i, ref maxRowToFetchFromSql);
                        }
                    }
                    
                    // Initialize must run before SetMaxRows and GetCacheTableData on the same
                    // channel. It receives _servers.MasterServer.PrmDatabase, the machine name,
                    // the tables and the parent key filters, and returns the sync version.
                    current_sync_version = WCFConnectionCache.Invoke(
                        service => service.Initialize(_servers.MasterServer.PrmDatabase, machineName,
                            cacheTables.ToArray(), parentObjects), clientSync);

                    WCFConnectionCache.Invoke(service => {
                        service.SetMaxRows(maxRows, maxRowToFetchFromSql);
                    }, clientSync); 

                    bool more;
                    // The loop keeps asking while GetCacheTableData returns false and stops on the
                    // first true, so a true result marks the final batch.
                    do
                    {
                        List<ICacheTableValues> ctvs = null;
                        more = WCFConnectionCache.Invoke(
                        service => service.GetCacheTableData(out ctvs), clientSync);
                        // ctvs is filled through the out parameter of the service call, and each
                        // returned table block is merged into the caller's list.
                        foreach (ICacheTableValues ctv in ctvs)
                        {
                            ClientCacheManagerUtil.StoreResults(ctv, ctvsResults);
                        }
                    } while (more == false);
                    // Reaching this point means every batch arrived, so no further attempt is
                    // made.
                    break;
                }
                catch (Exception ex)
                {
                    // Recorded before the rethrow check, so the finally block sees it on both
                    // paths.
                    disposing = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    // Rethrows when ReplicationExceptionUtil judges the failure fatal for this
                    // attempt index. Otherwise the exception is swallowed and the loop retries,
                    // possibly with attRawReconnect set.
                    if (ReplicationExceptionUtil.IsCommunicationFaultedException(ex, i, ref attRawReconnect))
                        throw;
                }
                finally
                { 
                    // Runs after success and failure alike; the returned value replaces
                    // clientSync.
                    clientSync = ReplicationUtilities.DisposeConnection(clientSync, ref disposing);
                }

            }
        }

        /// <summary>
        /// Uses the same attempt, row-limit and batching scheme as the WCF variant, but talks to an
        /// in-process ClientCacheManager built on dbContext, so there is no channel to dispose
        /// between attempts.
        /// </summary>
        protected void GetDataViaSyncTask_Upload(
            IDBContext dbContext,
            List<string> filterNames,
            List<ICacheTable> cacheTables,
            Dictionary<string, List<object>> parentObjects,
            ref long current_sync_version,
            List<ICacheTableValues> ctvsResults)
        {

            string machineName = Environment.MachineName;
            bool attRawReconnect = false;
            int maxRows = ReplicationConstants.MaxRecords;
            int maxRowToFetchFromSql = maxRows;

            for (int i = 0; i < 5; i++)
            {
                try
                {
                    if (i == 0 || attRawReconnect)
                    {
                        ICacheTable cacheTable = cacheTables.FirstOrDefault();
                        if (cacheTable != null)
                        {
                            maxRows = MaxRows(cacheTable.TableName
                                , i
                                , ref maxRowToFetchFromSql);
                        }
                    }

                    // A new manager is created for each attempt, and the using block disposes it
                    // whether the batches finish or an exception leaves for the catch.
                    using (ClientCacheManager ccManager = new ClientCacheManager())
                    {
                        // Here Initialize receives dbContext, where the remote variant passes the
                        // master server's PrmDatabase.
                        current_sync_version = ccManager.Initialize(dbContext, machineName, cacheTables.ToArray(), parentObjects);
                        ccManager.SetMaxRows(maxRows, maxRowToFetchFromSql);
                        // The end condition matches the download loop: a true result from
                        // GetCacheTableData ends the batching.
                        bool more;
                        do
                        {
                            List<ICacheTableValues> ctvs;
                            more = ccManager.GetCacheTableData(out ctvs);
                            foreach (ICacheTableValues ctv in ctvs)
                            {
                                ClientCacheManagerUtil.StoreResults(ctv, ctvsResults);
                            }
                        } while (more == false);

                    }
                    break;

                }
                catch (Exception ex)
                {
                    // The rethrow decision works as in the download path; a swallowed failure
                    // leads to another attempt with a new manager.
                    if (ReplicationExceptionUtil.IsCommunicationFaultedException(ex, i, ref attRawReconnect))
                        throw;
                }
            }
        }

        /// <summary>
        /// Fetches one table, either whole or for a single object, then returns RowCount for
        /// tableName over ctvsResults. That count covers everything the list holds, including rows
        /// added before this call.
        /// </summary>
        protected int RetrieveData(Guid cacheMachineUid, 
            bool isUpload,  
            string tableName,
            string keyColumn, 
            Guid objectUid,
            bool? throttleAttachment,
            ref long newSyncReceivedAnchor, 
            List<ICacheTableValues> ctvsResults)
        {
            List<string> filterNames = new List<string>();

            Dictionary<string, List<object>> parentObjects = new Dictionary<string, List<object>>();
            string pcKeyColumn = string.Empty;
            string ccKeyColumn = string.Empty;

            // With a valid objectUid, keyColumn becomes both key columns and the filter, and
            // parentObjects maps it to a one-element list. For example, keyColumn "OrderUid" gives
            // { "OrderUid": [objectUid] }. Otherwise both key columns stay empty and no parent
            // filter is sent.
            if (IsObjectValid(objectUid))
            {
                pcKeyColumn = keyColumn;
                ccKeyColumn = keyColumn;
                filterNames.Add(ccKeyColumn);
                List<object> objs = new List<object>();
                objs.Add(objectUid);
                parentObjects.Add(pcKeyColumn, objs);
            }

            List<ICacheTable> cacheTables = new List<ICacheTable>();
            // The table definition carries the last received anchor, the change contexts to
            // exclude, the attachment content-size columns, and ProcessSyncReceivedAnchor, or -1
            // when that has no value.
            List<string> contentSizeSelectedColumns = BuildAttachmentContentSizeSelectedColumn(cacheMachineUid, isUpload, throttleAttachment, tableName, false);
            cacheTables.Add(new ClientCacheManager.CacheTable(tableName, 
                LastSyncReceivedAnchor, 
                ccKeyColumn, 
                pcKeyColumn, 
                true, 
                _changeContextToExclude, 
                contentSizeSelectedColumns,
                string.Empty,
                ProcessSyncReceivedAnchor ?? -1,
                null,
                null,
                null,
                null,
                null,
                null));
            // isUpload selects the in-process manager; otherwise the WCF channel is used. Either
            // path updates newSyncReceivedAnchor.
            if (isUpload)
            {
                GetDataViaSyncTask_Upload(Context, filterNames, cacheTables, parentObjects, ref newSyncReceivedAnchor, ctvsResults);
            }
            else
            { 
                GetDataViaSyncTask_Download(Context, filterNames, cacheTables, parentObjects, ref newSyncReceivedAnchor, ctvsResults);
            }
            return ClientCacheManagerUtil.RowCount(tableName, ctvsResults);
        }

        /// <summary>
        /// Fetches rows of tableName whose columnName matches any of objectValues, sending the
        /// values in pages so that a single Initialize never carries more than 500 of them.
        /// </summary>
        protected int RetrieveData(Guid cacheMachineUid, 
            bool isUpload, 
            string tableName, 
            string columnName,
            List<object> objectValues,
            bool? throttleAttachment,            
            ref long newSyncReceivedAnchor, 
            List<ICacheTableValues> ctvsResults)
        {
            

            // With no values nothing is fetched, and the returned count reflects only what
            // ctvsResults already held.
            if (objectValues.Count > 0)
            {
                List<string> filterNames = new List<string>();
                filterNames.Add(columnName);

                // The cache table definition is built once and reused for every page; only
                // parentObjects changes between calls.
                List<ICacheTable> cacheTables = new List<ICacheTable>();
                List < string > contentSizeSelectedColumns = BuildAttachmentContentSizeSelectedColumn(cacheMachineUid, isUpload, throttleAttachment, tableName, false);
                cacheTables.Add(new ClientCacheManager.CacheTable(tableName,
                    LastSyncReceivedAnchor,
                    columnName,
                    columnName,
                    true,
                    _changeContextToExclude,
                    contentSizeSelectedColumns,
                    string.Empty,
                    ProcessSyncReceivedAnchor ?? -1,
                    null, 
                    null,
                    null,
                    null,
                    null,
                    null));

                const int MAX_ITEMS = 500;
                // Pages start at 0, 500, 1000 and so on. With 1200 values, GetRange takes 500,
                // then 500, then 200 items, the last length coming from Count minus i.
                for (int i = 0; i < objectValues.Count; i += MAX_ITEMS)
                {
                    List<Object> pageToCheck = objectValues.GetRange(i, Math.Min(objectValues.Count - i, MAX_ITEMS));
                    if (pageToCheck.Count <= 0)
                        break;
                    // Each page gets a fresh dictionary keyed by columnName. newSyncReceivedAnchor
                    // is overwritten on every page, so after the loop it holds the version from
                    // the last page.
                    Dictionary<string, List<object>> parentObjects = new Dictionary<string, List<object>>();
                    parentObjects.Add(columnName, pageToCheck.OfType<object>().ToList());
                    if (isUpload)
                    { 
                        GetDataViaSyncTask_Upload(Context, filterNames, cacheTables, parentObjects, ref newSyncReceivedAnchor, ctvsResults);
                    }
                    else
                    { 
                        GetDataViaSyncTask_Download(Context, filterNames, cacheTables, parentObjects, ref newSyncReceivedAnchor, ctvsResults);
                    }
                }
                
            }

            return ClientCacheManagerUtil.RowCount(tableName, ctvsResults);
        }

        /// <summary>
        /// Returns false as soon as a configured rule excludes the table, and only otherwise leaves
        /// the decision to ReplicationUtil.ShouldFollow.
        /// </summary>
        protected bool ShouldFollow(IDBContext dbContext, Guid cacheMachineUid, bool isUpload, string parentTableName, string tableName, bool backwardsTo, bool backwardsFrom)
        {
            Dictionary<string, string> transferDirections = DBInfo.TransferDirections;
            // Tables missing from TransferDirections skip this check. For a listed table the value
            // is compared case-insensitively: "None" blocks both directions, and otherwise it must
            // name the current direction, so "Upload" with isUpload false returns false.
            if (transferDirections.ContainsKey(tableName))
            {
                if (transferDirections[tableName].Equals("None", StringComparison.OrdinalIgnoreCase))
                    return false;
                if (isUpload)
                {
                    if (!transferDirections[tableName].Equals("Upload", StringComparison.OrdinalIgnoreCase))
                        return false;
                }
                else
                {
                    if (!transferDirections[tableName].Equals("Download", StringComparison.OrdinalIgnoreCase))
                        return false;
                }
            }

            // Looks up the table's element in the rule configuration. A NeverReplicate attribute
            // that PRMReplicationUtil.ToBool reads as true blocks the table in either direction; a
            // missing element blocks nothing.
            string xPath = string.Format("tables/table[@name = '{0}']",
                tableName);
            XmlElement tableElement = (XmlElement)DBInfo.RuleConfigDocument.SelectSingleNode(xPath);
            if (tableElement != null && PRMReplicationUtil.ToBool(tableElement.GetAttribute("NeverReplicate")))
                return false;

            return ReplicationUtil.ShouldFollow(parentTableName,
                                        tableName,
                                        backwardsTo,
                                        backwardsFrom,
                                        dbContext,
                                        cacheMachineUid);
        }

        /// <summary>
        /// Merges key values into the pending relation list. An entry is matched only by its
        /// foreign-key table and column, so a later call with a different referenced table or
        /// column still lands in the existing entry.
        /// </summary>
        protected void AddToProcessQueue(string referencingTableName,
         string referencingColumnName, string referencedTableName, string referencedColumnName,
         List<object> keyValuesToProcess, List<ReplicationRelation> listOfQueries, List<ICacheTableValues> ctvsResults_All)
        {
            ReplicationRelation itemToProcess = null;
            // An empty key list adds nothing and creates no entry.
            if (keyValuesToProcess.Count > 0)
            {
                // Attachment and RawAttachment tables go through BuildContentSizeLimitExploreData
                // instead, and the return skips normal queueing for them. The name comparison is
                // case-sensitive.
                if (referencingTableName.Equals("Attachment") ||
                    referencingTableName.Equals("RawAttachment"))
                {
                    BuildContentSizeLimitExploreData(referencingTableName, referencingColumnName,
                        referencedTableName, referencedColumnName, keyValuesToProcess,
                        listOfQueries, ctvsResults_All);
                    return;
                }
              
                itemToProcess = listOfQueries.Find(s =>
                      s.FKTableName.Equals(referencingTableName) &&
                      s.FKColumn.Equals(referencingColumnName)
                    );
                if (itemToProcess != null)
                {
                    // Keys are compared with Equals, so a value already queued for this relation
                    // is not added twice. Each check scans the whole existing list.
                    keyValuesToProcess.ForEach(item =>
                    {
                        if (!itemToProcess.KeyValues.Exists(s => s.Equals(item)))
                            itemToProcess.KeyValues.Add(item);
                    });
                }
                else
                {
                    // The first request for this foreign key creates the entry, with the given
                    // values and the referenced table and column.
                    itemToProcess = new ReplicationRelation(
                        referencingTableName,
                        referencingColumnName,
                        referencedTableName,
                        referencedColumnName,
                        keyValuesToProcess);
                    listOfQueries.Add(itemToProcess);
                }
            }
        }

        /// <summary>
        /// For a table that references itself, queues parent keys that appear in its
        /// self-referencing columns but whose rows are not yet in either result set, so those
        /// parent rows get fetched later.
        /// </summary>
        protected void BulkSelectForRootSelfReferences(Guid cacheMachineUid, 
            bool isUpload, string tableName, 
            string keyColumn, List<ReplicationRelation> listOfQueries, 
            List<ICacheTableValues> ctvsResults,
            List<ICacheTableValues> ctvsResults_All)
        {
            // There is nothing to follow when the current results hold no rows for this table.
            if (!ClientCacheManagerUtil.ContainsData(tableName, ctvsResults))
                return;

            var self_refs = ReplicationUtil.DBInfo.GetSelfReferences(tableName);
            if (self_refs.Count > 0)
            {
                // These are the keys already present in the current or accumulated results, with
                // Guid.Empty and DBNull removed.
                List<object> keys = GetKeyValues(tableName, keyColumn, ctvsResults, ctvsResults_All);

                foreach (string referencingColumnName in self_refs)
                {
                    // Example: rows A and B, where B's parent column holds A and A's holds C, give
                    // parent values {A, C}. A is excluded as already loaded, so only C is queued.
                    List<object> parentObjects = ClientCacheManagerUtil.KeyValue(tableName, referencingColumnName, true, ctvsResults)
                                   .Except(keys)
                                   .Distinct()
                                   .ToList();
                    if (parentObjects.Count > 0)
                    {
                        // The relation puts tableName and keyColumn on the foreign-key side, so
                        // the later fetch selects this table by its key column for the missing
                        // parents.
                        AddToProcessQueue(tableName, keyColumn, tableName, referencingColumnName,
                                parentObjects, listOfQueries, ctvsResults_All);
                    }
                }

            }
        }

        /// <summary>
        /// True only when both _dbContext and _ru are set.
        /// </summary>
        protected bool IsInitialize()
        {
            return (_dbContext != null && _ru != null);
        }

        /// <summary>
        /// Builds the key used in the visited Hashtable in the form "table_column:value"; for
        /// example, "Task", "Uid" and 5 give "Task_Uid:5". A null keyValue throws on ToString.
        /// </summary>
        protected string BuildVisitNodeSearchCriteria(string tableName, string columnName, object keyValue)
        {
            return string.Format("{0}_{1}:{2}", tableName, columnName, keyValue.ToString());
        }

        /// <summary>
        /// Returns the distinct values of one column of one table, taken from a single result list.
        /// </summary>
        protected List<object> GetKeyValues(string tableName, string columnName, List<ICacheTableValues> ctvsResults)
        {
            return ClientCacheManagerUtil.KeyValue(tableName, columnName, true, ctvsResults)
                                .Distinct()
                                .ToList();
        }

        /// <summary>
        /// Returns the union of the column's values from the accumulated and current results, with
        /// Guid.Empty and DBNull dropped, so each key appears once.
        /// </summary>
        protected List<object> GetKeyValues(string tableName, string columnName, 
            List<ICacheTableValues> ctvsResults,
            List<ICacheTableValues> ctvsResults_All)
        {
            List<object> keys =  GetKeyValues(tableName, columnName, ctvsResults_All)
                                .Union(GetKeyValues(tableName, columnName, ctvsResults))
                                .Where(s => !s.Equals(Guid.Empty) && s!=null && !Convert.IsDBNull(s)).Distinct()
                                .ToList();
            return keys;
        }

        /// <summary>
        /// Takes the table's keyColumn values that do not already appear in the referencing column.
        /// It then keeps only those not yet visited for the referencing table and column, and marks
        /// each one it keeps as visited.
        /// </summary>
        protected List<object> GetKeyValues(string tableName, string keyColumn, string referencingTableName, string referencingColumnName,
            List<ICacheTableValues> ctvsResults, Hashtable visited)
        {
            List<object> childObjects =  GetKeyValues(tableName, keyColumn, ctvsResults)
                                            .Except(GetKeyValues(referencingTableName, referencingColumnName, ctvsResults))
                                            .Distinct()
                                            .ToList();
            return GetKeyValues(referencingTableName, referencingColumnName, childObjects, visited);
        }

        /// <summary>
        /// Works like the overload above, but draws values from both the current and the
        /// accumulated results.
        /// </summary>
        protected List<object> GetKeyValues(string tableName, string columnName, string referencingTableName, string referencingColumnName,
            List<ICacheTableValues> ctvsResults, 
            List<ICacheTableValues> ctvsResults_All, 
            Hashtable visited)
        {

            List<object> childObjects = GetKeyValues(tableName, columnName, ctvsResults, ctvsResults_All)
                 .Except(GetKeyValues(referencingTableName, referencingColumnName, ctvsResults, ctvsResults_All))
                 .Distinct()
                 .ToList();
            childObjects = GetKeyValues(referencingTableName, referencingColumnName, childObjects, visited);
            return childObjects;
        }

        /// <summary>
        /// Starts a traversal from a set of keys. It adds them to every relation whose primary-key
        /// side is this table and column, seeds a fresh visited set with them, and hands over to
        /// the GetChanges overload that takes that set.
        /// </summary>
        protected void GetChanges(Guid cacheMachineUid, bool isUpload,
               string tableName, string keyColumn,
               List<object> keyValues,
               List<ReplicationRelation> listOfQueries,
               List<ICacheTableValues> ctvsResults)
        {
            if (keyValues.Count <= 0)
                return;
            // AddRange appends without the duplicate check that SetKeyValues and AddToProcessQueue
            // perform.
            listOfQueries.FindAll(s =>
                s.PKTableName.Equals(tableName) && s.PKColumn.Equals(keyColumn))
                .ForEach(s => s.KeyValues.AddRange(keyValues));
            Hashtable visited = new Hashtable();
            // Each start key is marked visited under this table and column before the traversal
            // runs.
            keyValues.ForEach(keyValue =>
                {
                    string visitNode = BuildVisitNodeSearchCriteria(tableName, keyColumn,
                       keyValue);
                    if (!visited.ContainsKey(visitNode))
                        visited[visitNode] = true;
                });

            GetChanges(cacheMachineUid, isUpload, visited, listOfQueries, ctvsResults);
        }

        /// <summary>
        /// Filters keyValues down to those whose "table_column:value" node is not yet in visited,
        /// marking each one as it passes. Example: [1, 2, 1] with "T_C:2" already visited returns
        /// [1], because the second 1 finds the node set by the first.
        /// </summary>
        protected List<object> GetKeyValues(string tableName, string keyColumn, List<object> keyValues, Hashtable visited)
        {
            List<object> keyValuesToProcess = new List<object>();
            keyValues.ForEach(keyValue =>
            {
                string visitNode = BuildVisitNodeSearchCriteria(tableName, keyColumn,
                   keyValue);
                if (!visited.ContainsKey(visitNode))
                {
                    visited[visitNode] = true;
                    keyValuesToProcess.Add(keyValue);
                }
            });
            return keyValuesToProcess;
        }

        /// <summary>
        /// Adds each key to every relation whose primary-key side matches tableName and keyColumn,
        /// skipping values that relation already holds.
        /// </summary>
        protected void SetKeyValues(string tableName, string keyColumn,
                 List<object> keyValues,
                 List<ReplicationRelation> listOfQueries,
                 Hashtable visited)
        {
            foreach( var m in  listOfQueries.FindAll(s =>
                s.PKTableName.Equals(tableName) &&
                s.PKColumn.Equals(keyColumn)))
            {
                keyValues.ForEach(keyValue =>
                {
                    if (!m.KeyValues.Exists(s =>
                              s.Equals(keyValue)))
                        m.KeyValues.Add(keyValue);
                });
            }
        }

        /// <summary>
        /// Builds its cache tables through CreateCacheTable on each attempt and streams each batch
        /// to SyncTableEvent handlers with progress details. After the attempts end, it passes any
        /// saved failure to ThrowIfExceptionSet.
        /// </summary>
        protected void GetDataViaSyncTask_Download(Guid cacheMachineUid, bool isUpload,
              string tableName, string keyColumn, string selectByColumn, Guid objectUid, string objectDetailXML,
            bool followAdminTables,
              int depth, IReplicationRelation itemToProcess,

              Dictionary<string, bool> joinHistoryVisited,
            List<ICacheTableValues> ctvsResults)
        {
            bool attRawReconnect = false;
            int maxRows = ReplicationConstants.MaxRecords;
            int maxRowToFetchFromSql = maxRows;

            bool unexpected_connection_lost = false;

            // Set before the first attempt, so IsObjectDetailXMLValid and WriteUpdateFilter see it
            // for every batch.
            SetObjectDetailXML(objectDetailXML);
            List<ICacheTable> cacheTables = null;
            Dictionary<string, List<object>> parentObjects = null;
            // Declared outside the loop so that the number of attempts made reaches
            // ThrowIfExceptionSet.
            int i;
            // Holds only the current attempt's failure and is reset at the start of each attempt,
            // so a successful attempt leaves it null.
            Exception exSave = null;
            for (i = 0; i < 5; i++)
            {
                string machineName;
                
                WCFClientChannel<IClientCacheManager> clientSync = null;
                try
                {
                    exSave = null;
                    clientSync = WCFConnectionCache.GetClient<IClientCacheManager>(GetServerURI(), null, null, true);
                    if (i == 0 || attRawReconnect)
                    {
                        // Here the limits come from tableName directly rather than from the first
                        // cache table.
                        maxRows = MaxRows(tableName, i, ref maxRowToFetchFromSql);
                    }

                    // Rebuilt on every attempt because the finally block clears and nulls the
                    // previous lists. It also supplies the machine name used by Initialize.
                    CreateCacheTable(cacheMachineUid, isUpload,
                        tableName, keyColumn, selectByColumn, objectUid,
                         itemToProcess, ctvsResults, out machineName,
                          out cacheTables, out parentObjects);
                    long current_sync_version = -1;
                    current_sync_version = WCFConnectionCache.Invoke(
                        service => service.Initialize(_servers.MasterServer.PrmDatabase, machineName,
                            cacheTables.ToArray(), parentObjects), clientSync);

                    WCFConnectionCache.Invoke(service => {
                        service.SetMaxRows(maxRows, maxRowToFetchFromSql);
                    }, clientSync); 
                    // Batches run until GetCacheTableData returns true, and each batch is fully
                    // processed before the next is requested.
                    while (true)
                    {
                        List<ICacheTableValues> ctvs = null;
                        try
                        {
                                 
                            object last_copied;
                            long? current_sync_processed_version = null;
                            DateTime? current_sync_date = null;
                            bool more = WCFConnectionCache.Invoke(
                               service => service.GetCacheTableData(out ctvs), clientSync);
                            // !more tells LastCopiedObject whether this is the final batch. It
                            // reports the last copied object, along with the processed version and
                            // date passed to the event.
                            ClientCacheManagerUtil.LastCopiedObject(tableName, !more, ctvs,
                                 out last_copied, out current_sync_processed_version, out current_sync_date);
                            string updateFilter = string.Empty;
                            // An update filter is written only when the last copied marker equals
                            // GuidDone and a valid object detail XML is set; otherwise the event
                            // gets an empty filter.
                            if (last_copied.Equals(ReplicationConstants.GuidDone) && IsObjectDetailXMLValid)
                            {
                                updateFilter = WriteUpdateFilter(RootTable, isUpload);
                            }
                            ClientCacheManagerUtil.StoreResults(ctvs, ctvsResults);
                            // With subscribers, ClearResults runs on ctvsResults after each event,
                            // even when a handler throws. Without subscribers nothing clears it
                            // here, so later batches keep being stored into it.
                            if (SyncTableEvent != null)
                            {
                                try
                                {
                                    // ProcessSyncReceivedAnchor.Value throws
                                    // InvalidOperationException if the anchor has no value at this
                                    // point.
                                    OnSyncTableEvent(cacheMachineUid, isUpload, ProcessSyncReceivedAnchor.Value, last_copied, current_sync_processed_version, current_sync_date,  updateFilter, ctvsResults);
                                }
                                finally
                                {
                                    ClientCacheManagerUtil.ClearResults(ctvsResults);
                                }
                            }

                            if (more)
                                break;
                        }
                        catch (Exception ex)
                        {
                            // The exception is logged here and rethrown, so the outer catch still
                            // decides whether to retry.
                            Util.Logging.LogException(Logger, ErrorMessage, ex);
                            throw;
                        }
                        finally
                        {
                            // Applied to the batch list on every pass, whether or not an error
                            // occurred.
                            ClientCacheManagerUtil.ClearResults(ctvs);
                        }                    
                    }
                    // Leaves the attempt loop once the final batch has been handled.
                    break;
                }
                catch (Exception ex)
                {
                    unexpected_connection_lost = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    // Saved so ThrowIfExceptionSet can report it if the loop ends after this
                    // attempt without a rethrow.
                    exSave = ex;
                    if (ReplicationExceptionUtil.IsCommunicationFaultedException(ex, i, ref attRawReconnect))
                        throw;
                }
                finally
                {
                    // Disposes the channel using the flag set from the exception, then empties the
                    // cache table list and every parent key list. The next attempt then rebuilds
                    // both through CreateCacheTable.
                    clientSync = ReplicationUtilities.DisposeConnection(clientSync, ref unexpected_connection_lost);
                    if (cacheTables != null)
                    {
                        for(int ctIndex = 0; ctIndex < cacheTables.Count; ctIndex ++)
                        {
                            var ct = cacheTables.ElementAt(ctIndex);
                            if (ct !=null)
                            {
                                ct = null;
                            }
                        }
                        cacheTables.Clear();
                        cacheTables = null;
                    }
                    if (parentObjects != null)
                    {
                        foreach(var kvp in parentObjects)
                        {
                            kvp.Value.Clear();
                        }
                        parentObjects.Clear();
                        parentObjects = null;
                    }
                }
            }
            // Receives the attempt count and the saved exception. exSave is non-null here only
            // when the last attempt failed without being rethrown.
            ReplicationExceptionUtil.ThrowIfExceptionSet(GetType().ToString(), i, exSave, Logger);
        }
    }
}
