/*
 * Applies delete and merge instructions received during replication, and records the result of a
 * finished sync pass. ApplyDeleteOrMerge parses a "<root>" payload and hands MergeItem objects to
 * ApplyMergeItem, then DeleteItem objects to ApplyDeleteItem. Merge entries are sorted by
 * GetMergeItem with modes 0, 2 and 3, which match the codes ValidateMergeItem returns. Missing
 * merge targets are pulled from the other server before they are applied. RecordChangesComplete
 * posts an error message when needed, then reports the sync through RecordReplication and passes
 * the returned text on to ReplicationStatusInfo. Every remote call is retried up to five times,
 * with ReplicationExceptionUtil.HandleRetry deciding whether to go on, and WCF channels are
 * disposed in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using Neo.Core;
using cyviRix.Framework.Net;
using System.Xml;
using log4net;
using cyviRix.FrameworkBO.Replication;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;
using cyviRix.Framework.Replication;
using cyviRix.Framework.Xml;

namespace cyviRix.Framework.Replication
{
    using ApplicationServer = global::ApplicationServer;

    public abstract partial class ReplicationDataRetriever : IReplicationDataRetriever
    {

        #region [Methods]
        /// <summary>
        /// Builds the key list for one failed-to-commit group whose key is (table name, column
        /// name). The key values of all entries are merged without duplicates, and keys already
        /// returned by ClientCacheManagerUtil.KeyValue for that table and column in ctvsResults are
        /// then removed. For example, entries [1,2] and [2,3] with cached [3] give [1,2].
        /// </summary>
        protected List<object> GetKeyValues(IGrouping<KeyValuePair<string, string>, FailedToCommitTableInfo> failedToCommitTablesGroup, List<ApplicationServer.Interfaces.ICacheTableValues> ctvsResults, out string tableName, out string columnName, out string selectByColumn)
        {
            tableName = failedToCommitTablesGroup.Key.Key;
            columnName = failedToCommitTablesGroup.Key.Value;
            selectByColumn = string.Empty;
            List<object> keyValues = new List<object>();
            bool isFirst = true;
            foreach (FailedToCommitTableInfo failedToCommitTableEntry in failedToCommitTablesGroup)
            {
                // SelectByColumn is taken from the first entry only. Later entries in the group
                // are assumed to share it, and their values are ignored.
                if (isFirst)
                {
                    selectByColumn = failedToCommitTableEntry.SelectByColumn;
                    isFirst = false;
                }
                // Union drops repeated keys, so overlapping or duplicated KeyValues from different
                // entries, including those appended by HasForcedRelationship, appear once.
                keyValues = keyValues.Union(failedToCommitTableEntry.KeyValues).ToList();
            }

            return keyValues.Except(ClientCacheManagerUtil.KeyValue(tableName, columnName, true, ctvsResults)).Distinct().ToList();
        }

        /// <summary>
        /// Calls ClientCacheManagerUtil.RemoveIChangeValues once per entry. It passes the entry's
        /// parent table and parent column rather than the group's own table and column, so the
        /// removal targets the parent side of each relationship.
        /// </summary>
        protected void RemoveIChangeValues(IGrouping<KeyValuePair<string, string>, FailedToCommitTableInfo> failedToCommitTablesGroup, List<ApplicationServer.Interfaces.ICacheTableValues> ctvsResults)
        {
            foreach (FailedToCommitTableInfo failedToCommitTableEntry in failedToCommitTablesGroup)
            {
                ClientCacheManagerUtil.RemoveIChangeValues(failedToCommitTableEntry.ParentTableName, failedToCommitTableEntry.ParentColumnName, failedToCommitTableEntry.KeyValues, ctvsResults);
            }
        }

        /// <summary>
        /// Returns nothing despite its name. For each entry flagged with a forced relationship, it
        /// reads the keys found under FRSColumnName in ctvsResults and appends them to the sibling
        /// entry whose TableName equals FRSTableName and whose SelectByColumn equals FRSColumnName.
        /// Because it changes the entries in place, its additions reach GetKeyValues only if it
        /// runs first on the same group.
        /// </summary>
        protected void HasForcedRelationship(IGrouping<KeyValuePair<string, string>, FailedToCommitTableInfo> failedToCommitTablesGroup, List<ApplicationServer.Interfaces.ICacheTableValues> ctvsResults)
        {
            foreach (FailedToCommitTableInfo failedToCommitTable in failedToCommitTablesGroup)
            {
                if (failedToCommitTable.HasForcedRelationship)
                {
                    List<object> keyValues = ClientCacheManagerUtil.KeyValue(failedToCommitTable.TableName, failedToCommitTable.FRSColumnName, true, ctvsResults);
                    if (keyValues.Count() > 0)
                    {
                        FailedToCommitTableInfo failedToCommitTableEntry = failedToCommitTablesGroup.FirstOrDefault((FailedToCommitTableInfo s) => { return s.TableName.Equals(failedToCommitTable.FRSTableName) && s.SelectByColumn.Equals(failedToCommitTable.FRSColumnName); });
                        // When no sibling entry matches, the keys found are dropped without
                        // notice.
                        if (failedToCommitTableEntry != null)
                        {
                            failedToCommitTableEntry.KeyValues.AddRange(keyValues);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports a finished replication pass for one queue item. Uploads are recorded through a
        /// local ReplicationUtilities against the cache server database, and downloads through a
        /// WCF call to the master server. The returned string, or the last retryable exception
        /// text, then updates the other server's queue status.
        /// </summary>
        protected void RecordChangesComplete(PRMServerPairContext servers, bool isUpload, Guid replicationQueueUid, DateTime syncDate, object lastCopiedObject, ReplicationQueueStatus status, string table,
                                            Guid oid, Guid cacheMachineUid, IDBContext dbErrorMessageContext, string deletedItems, string failedToCommitItems, string updateFilters, string description,
                                            bool hasErrorDescription,
                                            Int64 syncReceivedAnchor, DateTime? externalSyncDate = null, Int64? lastCopiedObjectSyncReceivedAnchor = null, DateTime? lastCopiedObjectModifiedDate = null)
        {
            // GuidDone is a sentinel marking completion. It is sent as Guid.Empty instead.
            if (lastCopiedObject.Equals(ReplicationConstants.GuidDone))
            {
                lastCopiedObject = Guid.Empty;
            }
            
            // Empty values are replaced with empty XML roots so the receiver always gets
            // well-formed XML.
            if (string.IsNullOrEmpty(deletedItems))
            {
                deletedItems = "<root/>";
            }

            if (string.IsNullOrEmpty(updateFilters))
            {
                updateFilters = "<tables/>";
            }

            string className = this.GetType().ToString();
            // Before the result is recorded, an error status writes a message through a context
            // derived from dbErrorMessageContext. Only changed contexts are saved.
            if (status == ReplicationQueueStatus.Error)
            {
                string logMessage = string.Format("Unable to replicate {0} with a UID of {1}. The Cache Machine is {2}", table, oid, cacheMachineUid);

                // If HandleRetry allows all five attempts and each one fails, the loop ends
                // without throwing and the recording below still runs.
                for (int errorRetryCount = 0; errorRetryCount < 5; errorRetryCount++)
                {
                    try
                    {
                        using (var dbErrorMessageContextRetry = dbErrorMessageContext.GetObjectContext(className))
                        {
                            ReplicationUtil.SendReplicationMessage(dbErrorMessageContextRetry, logMessage, string.Empty, Guid.Empty);
                            if (dbErrorMessageContextRetry.HasChanges)
                            {
                                dbErrorMessageContextRetry.SaveChanges();
                            }
                        }
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (ReplicationExceptionUtil.HandleRetry(ex, errorRetryCount))
                        {
                            continue;
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
            
            string retValue = string.Empty;
            bool temporaryPolicyResult = false;
            
            // Up to five attempts are made. Success breaks out at once, and a non-retryable
            // exception is rethrown to the caller.
            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                // Cleared on each attempt so a successful call never carries over an exception
                // text from a previous attempt.
                retValue = string.Empty;
                WCFClientChannel<ApplicationServer.Interfaces.IReplicationUtilities> clt = null;
                try
                {
                    if (isUpload)
                    {
                        // The upload path uses no WCF channel, so clt stays null and
                        // DisposeConnection in the finally block receives null.
                        using (var service = new ReplicationUtilities())
                        {
                            retValue = service.RecordReplication(servers.CacheServer.PrmDatabase, Environment.MachineName, isUpload, replicationQueueUid, syncDate, lastCopiedObject,
                                                                        status, deletedItems, failedToCommitItems, updateFilters, description, syncReceivedAnchor, externalSyncDate, lastCopiedObjectSyncReceivedAnchor,
                                                                        lastCopiedObjectModifiedDate, hasErrorDescription);
                        }
                    }
                    else
                    {
                        clt = WCFConnectionCache.GetClient<ApplicationServer.Interfaces.IReplicationUtilities>(servers.MasterServer.GetURI);
                        retValue = WCFConnectionCache.Invoke<ApplicationServer.Interfaces.IReplicationUtilities, string>(
                                                                                                            service => service.RecordReplication(servers.MasterServer.PrmDatabase,
                                                                                                                                                    Environment.MachineName, isUpload, replicationQueueUid, syncDate,
                                                                                                                                                    lastCopiedObject, status, deletedItems, failedToCommitItems, updateFilters, description, syncReceivedAnchor,
                                                                                                                                                    externalSyncDate, lastCopiedObjectSyncReceivedAnchor,
                                                                                                                                                    lastCopiedObjectModifiedDate, hasErrorDescription), clt, null);
                    }
                    break;
                }
                catch (Exception ex)
                {
                    // Records whether this exception requires the channel to be disposed and
                    // closed rather than kept. DisposeConnection reads it by reference in the
                    // finally block.
                    temporaryPolicyResult = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    if (ReplicationExceptionUtil.HandleRetry(ex, retryCount))
                    {
                        // If this turns out to be the last allowed attempt, this exception text
                        // becomes the status string passed on below.
                        retValue = ex.ToString();
                        continue;
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    //Dispose
                    clt = ReplicationUtilities.DisposeConnection(clt, ref temporaryPolicyResult);
                }
            }

            // The status kind follows the direction: uploads update the upload queue count and
            // downloads the download queue count. !isUpload is passed as the other server's
            // direction.
            ApplicationServer.Interfaces.ReplicationStatusType replicationType = isUpload ? ApplicationServer.Interfaces.ReplicationStatusType.UploadQueueCount : ApplicationServer.Interfaces.ReplicationStatusType.DownloadQueueCount;
            ReplicationStatusInfo.SetOtherServerReplicationStatus(servers, cacheMachineUid, !isUpload, retValue, replicationType, ReplicationUtil, Logger);
        }



        /// <summary>
        /// Entry point for a delete/merge payload. All merge items are handled before any delete
        /// items, so merges run against rows that still exist.
        /// </summary>
        protected void ApplyDeleteOrMerge(Guid cacheMachineUid, bool isUpload, string deleteOrMergeXML)
        {
            if (string.IsNullOrEmpty(deleteOrMergeXML))
            {
                return;
            }

            // Anything not starting with "<root>" is ignored. This includes the "<root/>" default
            // written by RecordChangesComplete, since that string does not start with "<root>".
            if (!deleteOrMergeXML.StartsWith("<root>"))
            {
                return;
            }

            XmlDocument deleteXMLDocument = new XmlDocument();
            List<XmlElement> xmlNodes;
            try
            {
                // An XmlException from malformed content propagates to the caller, and nothing is
                // applied in that case. The finally block only clears the locals.
                deleteXMLDocument.LoadXml(deleteOrMergeXML);

                xmlNodes = deleteXMLDocument.SelectNodes("root/MergeItem/object").OfType<XmlElement>().ToList();
                ApplyMergeItem(cacheMachineUid, isUpload, xmlNodes.ToList());

                xmlNodes = deleteXMLDocument.SelectNodes("root/DeleteItem/object").OfType<XmlElement>().ToList();
                ApplyDeleteItem(cacheMachineUid, isUpload, xmlNodes.ToList());
            }
            finally
            {
                deleteXMLDocument = null;
                xmlNodes = null;
            }
        }

        /// <summary>
        /// Applies merge entries in three passes, and each pass removes the entries it handled from
        /// mergeElements. Entries are compared by their OuterXml text, so two identical entries
        /// count as one. Mode 0 covers entries whose source object is absent, mode 2 those whose
        /// merge target is absent locally, and mode 3 those where both exist.
        /// </summary>
        protected void ApplyMergeItem(Guid cacheMachineUid, bool isUpload, List<XmlElement> mergeElements)
        {
            if (mergeElements == null || mergeElements.Count() <= 0)
            {
                return;
            }

            List<XmlElement> mergeEntriesToProcess1;
            string tableName = string.Empty;
            Guid objectUid = Guid.Empty;
            Guid mergeNewObjectUid = Guid.Empty;

            mergeEntriesToProcess1 = GetMergeItem(cacheMachineUid, isUpload, mergeElements, 0).ToList();
            if (mergeEntriesToProcess1 != null && mergeEntriesToProcess1.Count() > 0)
            {
                List<XmlElement> validList = new List<XmlElement>();
                FixMergeElementReference(cacheMachineUid, isUpload, mergeEntriesToProcess1, mergeElements, validList);
                if (validList.Count() > 0)
                {
                    mergeEntriesToProcess1 = mergeEntriesToProcess1.Except(validList, ((XmlElement s, XmlElement t) => { return s.OuterXml.Equals(t.OuterXml); })).ToList();
                }
                // The remaining mode-0 entries cannot be merged locally. They are recorded as
                // complete with an empty error text and dropped from further passes.
                RecordDeleteOrMergeChangesComplete(cacheMachineUid, isUpload, string.Empty, mergeEntriesToProcess1);
                mergeElements = mergeElements.Except(mergeEntriesToProcess1, ((XmlElement s, XmlElement t) => { return s.OuterXml.Equals(t.OuterXml); })).ToList();
            }

            //check if mergeNewObjectUid exists, if not to pull
            mergeEntriesToProcess1 = GetMergeItem(cacheMachineUid, isUpload, mergeElements, 2).ToList();
            if (mergeEntriesToProcess1 != null && mergeEntriesToProcess1.Count() > 0)
            {
                List<XmlElement> mergeEntriesToProcess2;
                try
                {
                    // The modified-date limit is set three days ahead of now, while toDate is now.
                    // These values are passed to GetChanges together with _ru.FirstInstallDate.
                    DateTime lastCopiedObjectModifiedDate = DateTime.UtcNow.AddDays(3);
                    DateTime toDate = DateTime.UtcNow;
                    mergeEntriesToProcess2 = new List<XmlElement>();
                    foreach (var mergeEntry in mergeEntriesToProcess1)
                    {
                        tableName = mergeEntry.GetAttribute("tableName");
                        objectUid = Guid.Empty;
                        // An unreadable or missing ObjectUid becomes Guid.Empty, and the entry is
                        // then skipped without being applied in this pass.
                        if (!_format.TryParse(mergeEntry.GetAttribute("ObjectUid"), out objectUid)) objectUid = Guid.Empty;
                        if (!string.IsNullOrEmpty(tableName) && !objectUid.Equals(Guid.Empty))
                        {
                            mergeNewObjectUid = Guid.Empty;
                            if (!_format.TryParse(mergeEntry.GetAttribute("MergeNewObjectUid"), out mergeNewObjectUid)) mergeNewObjectUid = Guid.Empty;
                            if (!mergeNewObjectUid.Equals(Guid.Empty))
                            {
                                for (int retryCount = 0; retryCount < 5; retryCount++)
                                {
                                    try
                                    {
                                        using (ReplicationCacheTables dataRetriever = new ReplicationCacheTables())
                                        {
                                            // SaveData is attached so the rows fetched by
                                            // GetChanges for mergeNewObjectUid are written to the
                                            // local cache. It is detached in the finally block
                                            // even when GetChanges throws.
                                            dataRetriever.SyncTableEvent += dataRetriever.SaveData;
                                            try
                                            {
                                                dataRetriever.GetChanges(_servers, cacheMachineUid, false, tableName, mergeNewObjectUid,
                                                    _ru.FirstInstallDate, toDate, true, -1, -1, lastCopiedObjectModifiedDate);
                                                // The entry is applied only when both objects now
                                                // exist. If the pull did not bring in the target,
                                                // the entry stays in mergeElements and is picked up
                                                // by the mode-3 pass only if the target appears by
                                                // then.
                                                if (3 == ValidateMergeItem(cacheMachineUid, isUpload, tableName, objectUid, mergeNewObjectUid))
                                                {
                                                    mergeEntriesToProcess2.Add(mergeEntry);
                                                }
                                            }
                                            finally
                                            {
                                                dataRetriever.SyncTableEvent -= dataRetriever.SaveData;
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
                                        else
                                        {
                                            throw;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Entries confirmed by the pull are applied together after the loop, so a
                    // failure partway through the loop applies none of them.
                    ApplyMergeItemToDB(cacheMachineUid, isUpload, mergeEntriesToProcess2);
                    mergeElements = mergeElements.Except(mergeEntriesToProcess2, ((XmlElement s, XmlElement t) => { return s.OuterXml.Equals(t.OuterXml); })).ToList();
                }
                finally
                {
                    mergeEntriesToProcess2 = null;
                }
            }

            //check items that may exist
            mergeEntriesToProcess1 = GetMergeItem(cacheMachineUid, isUpload, mergeElements, 3).ToList();
            // Entries that already had both objects locally are applied without any pull.
            ApplyMergeItemToDB(cacheMachineUid, isUpload, mergeEntriesToProcess1);
            mergeElements = mergeElements.Except(mergeEntriesToProcess1, ((XmlElement s, XmlElement t) => { return s.OuterXml.Equals(t.OuterXml); })).ToList();
        }


        /// <summary>
        /// Using objectUid and mergeNewObjectUid to determine whether to replicate data or not
        /// </summary>
        /// <returns>
        /// 0: objectUid does not exist in Cache
        /// 2: objectUid exists in Cache, mergeNewObjectUid does not
        /// 3: both objectUid and mergeNewObjectUid exist in Cache
        /// </returns>
        protected int ValidateMergeItem(Guid cacheMachineUid, bool isUpload, string tableName, Guid objectUid, Guid mergeNewObjectUid)
        {
            // "Person" is looked up through the "Patient" entity map. Each lookup matches the
            // first primary key column with a parameterized "{column} = {0}" query. Tracing the
            // conditions gives: both missing gives 0, only mergeNewObjectUid present gives 0, only
            // objectUid present gives 2, and both present gives 3.
            bool mergeObjectUidExists = false;
            bool objectUidExists = false;
            if(tableName.Equals("Person"))
            {
                tableName = "Patient";
            }
            Neo.Core.IEntityMap entityMap = Neo.Core.Util.DefaultEntityMapFactory.SharedInstance.GetMap(tableName);
            using (var objectContext = _servers.CacheServer.PrmDatabase.GetObjectContext(this.GetType().ToString()))
            {
                var objectFactory = new Neo.Framework.ObjectFactory(objectContext, entityMap.ConcreteObjectType);
                mergeObjectUidExists = objectFactory.FindFirst(string.Format("{0} = {{0}}", entityMap.PrimaryKeyColumns[0]), mergeNewObjectUid) != null;
                objectUidExists = objectFactory.FindFirst(string.Format("{0} = {{0}}", entityMap.PrimaryKeyColumns[0]), objectUid) != null;
            }
            int retValue = 0;
            if (!objectUidExists && !mergeObjectUidExists ||
                      mergeObjectUidExists && !objectUidExists)
            {
                retValue = 0;
            }
            else
            {
                if (objectUidExists && !mergeObjectUidExists)
                {
                    retValue = 2;
                }
                else
                {
                    retValue = 3;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Sends a batch of delete entries in one call, then records each entry's table element as
        /// complete. An exception is logged and its text written as the error for the whole batch
        /// before it is rethrown.
        /// </summary>
        protected void ApplyDeleteItem(Guid cacheMachineUid, bool isUpload, List<XmlElement> deleteElements)
        {
            if (deleteElements == null || deleteElements.Count() <= 0)
            {
                return;
            }

            List<Guid> queueItemsToDelete = new List<Guid>();
            Exception ex = null;
            // The "table" child of each object carries the ReplicationQueueUid attribute used
            // below to match the entries that were processed.
            List<XmlElement> tableElements = deleteElements.Select(s => (XmlElement)s.SelectSingleNode("table")).ToList();

            try
            {
                // The list is known to be non-empty here, so Aggregate has a seed. Each object is
                // wrapped back into a <root><DeleteItem> document so it passes the "<root>" check
                // in the string overload.
                string deleteXML = deleteElements.Select(s => "\t\t" + s.OuterXml + "\r\n").Aggregate((string current, string next) => { return current + next; });
                deleteXML = string.Format("<root>\r\n\t<DeleteItem>\r\n{0}\t</DeleteItem>\r\n</root>", deleteXML);

                ApplyDeleteItem(cacheMachineUid, isUpload, deleteXML, queueItemsToDelete);
            }
            catch (Exception err)
            {
                ex = err;
                Logging.LogError(this.Logger, string.Format("Error occurs in {0}", this.GetType().ToString()), err);
            }


            // If the call left queue UIDs in queueItemsToDelete, only table elements whose
            // ReplicationQueueUid matches one of them are recorded. Unreadable UIDs become
            // Guid.Empty and match nothing. If the list is empty, every table element is recorded.
            if (queueItemsToDelete.Count() > 0)
            {
                tableElements = tableElements.Join(queueItemsToDelete, s =>
                {
                    Guid key;
                    if (!_format.TryParse(s.GetAttribute("ReplicationQueueUid"), out key)) key = Guid.Empty;
                    return key;
                }, t => t, (s, t) => s).ToList();
            }
            RecordDeleteOrMergeChangesComplete(cacheMachineUid, isUpload, ex != null ? ex.ToString() : string.Empty, tableElements);
            if (ex != null)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends the delete XML to the server that owns the deletes. Uploads go to the master over
        /// WCF, and downloads go through a local ReplicationUtilities against the cache database,
        /// which is the reverse of the routing in RecordChangesComplete.
        /// </summary>
        protected void ApplyDeleteItem(Guid cacheMachineUid, bool isUpload, string deleteXML, List<Guid> queueItemsToDelete)
        {
            if (string.IsNullOrEmpty(deleteXML))
            {
                return;
            }

            if (!deleteXML.StartsWith("<root>"))
            {
                return;
            }
            
            string failedToCommitXML = string.Empty;
            bool temporaryPolicyResult = false;
            for (int retryCount = 0; retryCount < 5; retryCount++)
            {
                WCFClientChannel<ApplicationServer.Interfaces.IReplicationUtilities> clt = null;
                try
                {
                    if (isUpload)
                    {
                        // A missing runtime context raises an exception inside the try block, so
                        // it passes through HandleRetry like any call failure.
                        ServerRuntimeContext srtc = ServerRuntimeContext.CurrentRuntimeContext;
                        if (srtc == null)
                        {
                            throw new ApplicationException("Failed to get server runtime context - required for replication VersionCheck");
                        }
                        clt = WCFConnectionCache.GetClient<ApplicationServer.Interfaces.IReplicationUtilities>(Servers.MasterServer.GetURI);
                        string UpgradeXML = "";
                        // VersionCheck runs on the same channel before ApplyDeleteOrMerge, so a
                        // master that rejects this client's version fails the attempt before any
                        // delete is sent.
                        WCFConnectionCache.Invoke<ApplicationServer.Interfaces.IReplicationUtilities>(service => service.VersionCheck(srtc.VersionCheckXML, UpgradeXML, "DLM", "REPL-DATA", out UpgradeXML), clt, null);
                        WCFConnectionCache.Invoke<ApplicationServer.Interfaces.IReplicationUtilities>(service => service.ApplyDeleteOrMerge(Servers.MasterServer.PrmDatabase, Environment.MachineName,
                                                                                                        cacheMachineUid, isUpload, deleteXML, queueItemsToDelete, out failedToCommitXML), clt, null);
                    }
                    else
                    {
                        using (var service = new ReplicationUtilities())
                        {
                            service.ApplyDeleteOrMerge(Servers.CacheServer.PrmDatabase, Environment.MachineName, cacheMachineUid, isUpload, deleteXML, queueItemsToDelete, out failedToCommitXML);
                        }
                    }
                    break;
                }
                catch (Exception ex)
                {
                    // As in RecordChangesComplete, this flag decides whether the finally block
                    // closes the channel instead of keeping it. On the download path clt is null.
                    temporaryPolicyResult = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);
                    if (ReplicationExceptionUtil.HandleRetry(ex, retryCount))
                    {
                        continue;
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    //Dispose
                    clt = ReplicationUtilities.DisposeConnection(clt, ref temporaryPolicyResult);
                }
            }
        }
        #endregion
    }
}
