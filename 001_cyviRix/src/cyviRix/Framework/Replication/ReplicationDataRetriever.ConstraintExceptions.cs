/*
 * Recovers from constraint failures reported for a batch of replicated rows, and filters merge
 * items by the result of merge validation. For foreign key failures it works out which parent rows
 * were missing and follows forced relationships to more tables. It then trims the cached change
 * sets, fetches and saves the missing parents through a retry-mode ReplicationCacheTables, and
 * drops the handled changes from the results. For unique index failures it looks up the
 * conflicting object and then does one of three things: applies a delete, hands off to the
 * override overload, or runs a merge wrapped in index SQL from ReplicationExceptionUtil. Errors in
 * the foreign key path are logged and rethrown, while errors in the unique index path are
 * collected into the exceptions list per row and processing continues.
 */
using ApplicationServer.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Replication;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Replication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace cyviRix.Framework.Replication
{
    public abstract partial class ReplicationDataRetriever : IReplicationDataRetriever
    {
        /// <summary>
        /// Handle foreign key constraint exception
        /// </summary>
        protected bool HandleForeignKeyConstraintException(Guid cacheMachineUid, bool isUpload, List<ICacheTableValues> ctvsResults, List<string> committedTables, List<XmlElement> failedToCommitRows)
        {
            // Stays false unless at least one child-table group below is processed.
            bool retVal = false;
            if (failedToCommitRows == null || failedToCommitRows.Count() <= 0)
            {
                return retVal;
            }

            // Groups each failed row's local attribute under its foreignTable attribute; e.g. rows
            // (A, X), (A, X), (A, Y) give one group A holding X, X, Y, which the Distinct below
            // reduces to X and Y.
            List<IGrouping<string, string>> localGroups = (from s in failedToCommitRows
                                                           group s.GetAttribute("local") by s.GetAttribute("foreignTable")
                                                               into g
                                                               select g).ToList();

            // One entry per distinct (foreignTable, local) pair, where TableName holds
            // foreignTable and ParentColumnName holds local.
            List<FailedToCommitTableInfo> parentTables = new List<FailedToCommitTableInfo>();
            foreach (IGrouping<string, string> failedToCommitTable in localGroups)
            {
                foreach (string columnName in failedToCommitTable.Distinct())
                {
                    if (!parentTables.Exists(s => s.TableName.Equals(failedToCommitTable.Key) && s.ParentColumnName.Equals(columnName)))
                    {
                        FailedToCommitTableInfo commitTableInfo = new FailedToCommitTableInfo(failedToCommitTable.Key, string.Empty);
                        commitTableInfo.ParentColumnName = columnName;
                        parentTables.Add(commitTableInfo);
                    }
                }
            }

            // Each entry came from at least one failed row with the same foreignTable and local,
            // so commitElements is never empty and element below is never null.
            foreach (FailedToCommitTableInfo commitTableInfo in parentTables)
            {
                List<XmlElement> commitElements = (from s in failedToCommitRows.OfType<XmlElement>()
                                                   where s.GetAttribute("foreignTable").Equals(commitTableInfo.TableName) && s.GetAttribute("local").Equals(commitTableInfo.ParentColumnName)
                                                   select s).ToList();

                XmlElement element = commitElements.FirstOrDefault(s => s.GetAttribute("foreignTable").Equals(commitTableInfo.TableName) && s.GetAttribute("local").Equals(commitTableInfo.ParentColumnName));
                // ParentTableName (from name) and ColumnName (from foreign) come from the first
                // matching row only, so rows sharing a foreignTable/local pair are expected to
                // agree on these attributes.
                commitTableInfo.ParentTableName = element.GetAttribute("name");
                commitTableInfo.ColumnName = element.GetAttribute("foreign");
                // Converts every foreignUid to the type of ParentColumnName in ParentTableName
                // before Distinct, so duplicates are removed by the converted type's equality, not
                // by string text.
                commitTableInfo.KeyValues.AddRange((from s in commitElements
                                                    select ReplicationConfigUtil.ChangeType(s.GetAttribute("foreignUid"), ReplicationConfigUtil.GetPropertyType(commitTableInfo.ParentTableName, commitTableInfo.ParentColumnName))).Distinct().ToArray());
            }

            // The Join yields an existing parentTables entry once for each forced-relationship
            // table element whose name equals its TableName, writing that element's foreignTable
            // and foreign onto the shared entry; entries with no match are left out of this list.
            List<FailedToCommitTableInfo> forcedRelationshipTables = ForcedRelationshipDocument.SelectNodes("ForcedRelationships/table").OfType<XmlElement>()
                                                                      .Join(parentTables, s => s.GetAttribute("name"), t => t.TableName, (s, t) =>
                                                                      {
                                                                          t.FRSTableName = s.GetAttribute("foreignTable");
                                                                          t.FRSColumnName = s.GetAttribute("foreign");
                                                                          return t;
                                                                      }).ToList();

            foreach (FailedToCommitTableInfo forcedRelationshipTable in forcedRelationshipTables)
            {
                // A forced target is queued only if no entry already has that TableName and
                // ColumnName; entries added earlier in this loop also count, so the same target is
                // not queued twice.
                if (!parentTables.Exists(s => s.TableName.Equals(forcedRelationshipTable.FRSTableName) && s.ColumnName.Equals(forcedRelationshipTable.FRSColumnName)))
                {
                    // The new entry uses the first primary key column of the forced table and
                    // selects by FRSColumnName; its ParentTableName is not set here.
                    FailedToCommitTableInfo commitTableInfo = new FailedToCommitTableInfo(forcedRelationshipTable.FRSTableName, ReplicationConfigUtil.GetPrimaryKeyColumns(forcedRelationshipTable.FRSTableName)[0]);
                    commitTableInfo.SelectByColumn = forcedRelationshipTable.FRSColumnName;
                    parentTables.Add(commitTableInfo);
                }
            }

            // Change sets named by some entry's ParentTableName, plus those of already committed
            // tables; Union drops duplicates.
            List<ICacheTableValues> missingParentCtvs = (from g in parentTables.GroupBy(s => s.ParentTableName)
                                                         join c in ctvsResults on g.Key equals c.TableName
                                                         select c).Union(
                                                                from c in committedTables
                                                                join t in ctvsResults on c equals t.TableName
                                                                select t).ToList();
            if (missingParentCtvs.Count() > 0)
            {
                // Reassigns only the local parameter, so the caller's list keeps its members, but
                // the ICacheTableValues objects are shared and the in-place edits below reach the
                // caller. With no matches every change set is kept.
                ctvsResults = ((IEnumerable<ICacheTableValues>)ctvsResults).Intersect(missingParentCtvs).ToList();
            }

            foreach (IGrouping<string, FailedToCommitTableInfo> failedToCommitTablesGroup in parentTables.GroupBy(s => s.ParentTableName).ToList())
            {
                ICacheTableValues ctvs = ctvsResults.FirstOrDefault(s => s.TableName.Equals(failedToCommitTablesGroup.Key));
                if (ctvs != null)
                {
                    int columnIdx;
                    List<IChangeValues> allChangeValues = new List<IChangeValues>();

                    foreach (FailedToCommitTableInfo commitTableInfo in failedToCommitTablesGroup)
                    {
                        // Position of ParentColumnName inside each change value's object[] row.
                        columnIdx = ReplicationConfigUtil.GetPropertyOrdinal(commitTableInfo.ParentTableName, commitTableInfo.ParentColumnName);
                        // Keeps insert and update rows whose value at columnIdx is not null or
                        // DBNull and equals one of KeyValues. E.g. KeyValues {k1, k2}, rows r1
                        // (k1, insert), r2 (k3, update), r3 (k2, delete) yields only r1. Union
                        // merges the results of every entry sharing this parent table.
                        allChangeValues = allChangeValues.Union(commitTableInfo.KeyValues.Join(
                            (from s in ctvs.Values
                             where (s.Operation.Equals(ChangeValueOperations.Insert) || s.Operation.Equals(ChangeValueOperations.Update))
                             && (((object[])s.Values)[columnIdx] != null && ((object[])s.Values)[columnIdx] != DBNull.Value)
                             select s), s => s, t => ((object[])t.Values)[columnIdx], (s, t) => t)).ToList();
                    }

                    // Rows are compared by their first primary key column only.
                    int ordinal = ReplicationConfigUtil.GetPropertyOrdinal(ctvs.TableName, ReplicationConfigUtil.GetPrimaryKeyColumns(ctvs.TableName)[0]);
                    // Keeps the rows of ctvs.Values whose primary key matches a row in
                    // allChangeValues; if allChangeValues is empty the change set ends up empty.
                    List<IChangeValues> resultChangeValues = ((IEnumerable<IChangeValues>)ctvs.Values).Intersect(allChangeValues, (s, t) => (((object[])s.Values)[ordinal]).Equals(((object[])t.Values)[ordinal])).ToList();
                    // Cleared and refilled in place rather than replaced, because ctvs is the same
                    // object held in ctvsResults and by the caller.
                    ctvs.Values.Clear();
                    ctvs.Values.AddRange(resultChangeValues);
                }
            }

            // One fetch per distinct (TableName, ColumnName); entries added from forced
            // relationships form their own groups.
            foreach (IGrouping<KeyValuePair<string, string>, FailedToCommitTableInfo> childTable in parentTables.GroupBy(s => new KeyValuePair<string, string>(s.TableName, s.ColumnName)))
            {
                // Set as soon as a group exists, whether or not any rows are later fetched.
                retVal = true;
                using (ReplicationCacheTables replicationCacheTable = new ReplicationCacheTables())
                {
                    // Retry mode with this retriever's process start time and anchors; raw
                    // attachment anchors are -1 and the last sync date is FirstInstallDate.
                    replicationCacheTable.RetrieveDataForRetryOnError = true;
                    replicationCacheTable.IsGlobalReplicationDone = IsGlobalReplicationDone;
                    replicationCacheTable.ProcessStartDateTime = ProcessStartDateTime;
                    replicationCacheTable.ProcessSyncReceivedAnchor = ProcessSyncReceivedAnchor;
                    replicationCacheTable.ProcessSyncReceivedAnchors = ProcessSyncReceivedAnchors;
                    replicationCacheTable.NewSyncReceivedAnchor_RawAttachment = -1;
                    replicationCacheTable.LastSyncReceivedAnchor_RawAttachment = -1;
                    replicationCacheTable.LastSyncDate_RawAttachment = ReplicationUtil.FirstInstallDate;

                    try
                    {
                        string tableName = string.Empty;
                        string parentTableName = string.Empty;
                        string columnName = string.Empty;

                        // GetKeyValues supplies the table, parent table and column to query along
                        // with the key values for this group.
                        List<object> keyValues = GetKeyValues(childTable, ctvsResults, out tableName, out parentTableName, out columnName);
                        if (keyValues.Count() > 0)
                        {
                            List<ICacheTableValues> result = new List<ICacheTableValues>();
                            // Fetches changes of tableName whose columnName is one of keyValues
                            // into result.
                            replicationCacheTable.GetChanges(this.Servers, cacheMachineUid, isUpload, tableName, columnName, keyValues, false, _ru.FirstInstallDate, -1, string.Empty, result);

                            // Keys are recomputed from what was actually fetched; none means there
                            // is nothing to save for this group.
                            keyValues = ClientCacheManagerUtil.KeyValue(tableName, parentTableName, true, result);
                            if (keyValues.Count() > 0)
                            {
                                // SaveData is attached only for this save and detached in finally,
                                // so a throw from StoreResults or the event leaves no handler on
                                // the instance.
                                replicationCacheTable.SyncTableEvent += replicationCacheTable.SaveData;

                                try
                                {
                                    foreach (FailedToCommitTableInfo tableInfo in childTable)
                                    {
                                        ClientCacheManagerUtil.StoreResults(tableInfo, this.DBInfo, ctvsResults, result);
                                    }
                                    // Raised with the first fetched key only, with the results
                                    // gathered above.
                                    replicationCacheTable.OnSyncTableEvent(cacheMachineUid, isUpload, replicationCacheTable.ProcessSyncReceivedAnchor.Value, keyValues.FirstOrDefault(), null, null, string.Empty, result);
                                }
                                finally
                                {
                                    replicationCacheTable.SyncTableEvent -= replicationCacheTable.SaveData;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rethrown after logging, so one failing group stops the remaining groups
                        // and skips its own RemoveIChangeValues.
                        Util.Logging.LogException("Error occurs in HandleCommitException.\r\n", ex);
                        throw;
                    }
                }

                // Runs after the cache tables are disposed, removing this group's handled changes
                // from ctvsResults.
                RemoveIChangeValues(childTable, ctvsResults);
            }

            // True whenever at least one group was processed without throwing.
            return retVal;
        }

        /// <summary>
        /// Handle unique index exception
        /// </summary>
        protected bool HandleUniqueIndexException(Guid cacheMachineUid, bool isUpload, List<ICacheTableValues> ctvsResults, List<XmlElement> failedToCommitRows, List<ExceptionInfo> exceptions, out List<XmlElement> commitItemElements)
        {
            bool retVal = false;
            // Left null on the early returns, so callers get null rather than an empty list when
            // there are no failed rows.
            commitItemElements = null;
            if (failedToCommitRows == null || failedToCommitRows.Count() <= 0)
            {
                return retVal;
            }

            // Key is name::column, e.g. table Site with column Name gives Site::Name; grouping
            // only orders the work, as each element is still handled alone.
            List<IGrouping<string, XmlElement>> uniqueIndexGroups = (from s in failedToCommitRows
                                                                     group s by string.Format("{0}::{1}", s.GetAttribute("name"), s.GetAttribute("column")) into g
                                                                     select g).ToList();

            if (uniqueIndexGroups == null || uniqueIndexGroups.Count() <= 0)
            {
                return retVal;
            }

            commitItemElements = new List<XmlElement>();
            foreach (IGrouping<string, XmlElement> uniqueIndexGroup in uniqueIndexGroups)
            {
                retVal = true;
                foreach (XmlElement failedToCommitElement in uniqueIndexGroup)
                {
                    string tableName = failedToCommitElement.GetAttribute("name");
                    List<string> primaryKeyColumnNames = ReplicationConfigUtil.GetPrimaryKeyColumns(tableName);
                    Type propType = ReplicationConfigUtil.GetPropertyType(tableName, primaryKeyColumnNames[0]);
                    // uid is the failed row's value attribute converted to the type of the table's
                    // first primary key column.
                    object uid = ReplicationConfigUtil.ChangeType(failedToCommitElement.GetAttribute("value"), propType);
                    DateTime? creatorLastModifiedDate = ClientCacheManagerUtil.ToDate(failedToCommitElement.GetAttribute("LastModifiedDate"));
                    // Looks up the conflicting object, passing the failed element wrapped in a
                    // root element as the filter.
                    string objectXML = GetObjectByFilterXML(cacheMachineUid, isUpload, string.Format("<root>\r\n{0}</root>", failedToCommitElement.OuterXml));

                    // Defaults used when the lookup returns nothing usable: uid2 stays Guid.Empty
                    // and lastModifiedDate2 stays null.
                    object uid2 = Guid.Empty;
                    DateTime? lastModifiedDate2 = null;
                    int isDeleted2 = 0;
                    XmlElement element;

                    // Only a reply starting with <root> is parsed; any other reply keeps the
                    // defaults.
                    if (!string.IsNullOrEmpty(objectXML) && objectXML.StartsWith("<root>"))
                    {
                        XmlDocument doc = null;
                        try
                        {
                            doc = new XmlDocument();
                            doc.LoadXml(objectXML);
                            element = (XmlElement)doc.SelectSingleNode("root/object");
                            if (element != null)
                            {
                                uid2 = ReplicationConfigUtil.ChangeType(element.GetAttribute("ObjectUid"), propType);
                                lastModifiedDate2 = ClientCacheManagerUtil.ToDate(element.GetAttribute("LastModifiedDate"));
                            }
                        }
                        finally
                        {
                            doc = null;
                        }
                    }

                    bool? objectMarkedForDelete = null;
                    // The table's entry in the replication rule configuration; only a
                    // TransferDirection of exactly Download marks the object for delete.
                    string xpath = string.Format("tables/table[@name=\"{0}\"]", tableName);
                    element = (XmlElement)ReplicationRuleConfig.XmlDocument.SelectSingleNode(xpath);
                    if (element != null)
                    {
                        string transferDirection = element.GetAttribute("TransferDirection");
                        if (!string.IsNullOrEmpty(transferDirection) && transferDirection.Equals("Download"))
                        {
                            objectMarkedForDelete = true;
                        }
                    }
                    element = null;

                    if (!objectMarkedForDelete.HasValue || !objectMarkedForDelete.Value)
                    {
                        string objectXML2 = GetObjectXML(cacheMachineUid, !isUpload, objectXML);
                        if (!string.IsNullOrEmpty(objectXML2) && objectXML2.StartsWith("<root>"))
                        {
                            XmlDocument doc = null;
                            try
                            {
                                doc = new XmlDocument();
                                doc.LoadXml(objectXML2);
                                element = (XmlElement)doc.SelectSingleNode("root/object");
                                if (element != null)
                                {
                                    if (!int.TryParse(element.GetAttribute("IsDeleted"), out isDeleted2))
                                    {
                                        isDeleted2 = 0;
                                    }
                                }
                            }
                            finally
                            {
                                doc = null;
                            }
                        }
                    }

                    // For tables not marked for delete, zero requires both the failed row's
                    // LastModifiedDate and the found object's date to parse; e.g. when the lookup
                    // found no object, lastModifiedDate2 is null and the delete path is taken.
                    // Marked tables always take the delete path.
                    if (!objectMarkedForDelete.HasValue || !objectMarkedForDelete.Value)
                    {
                        isDeleted2 = (creatorLastModifiedDate != null && lastModifiedDate2 != null) ? 0 : 1;
                    }
                    else
                    {
                        isDeleted2 = 1;
                    }

                    try
                    {
                        if (isDeleted2 != 0)
                        {
                            // The delete targets uid2, the object found by the lookup, under the
                            // first primary key column, with anchor -1 and an empty queue uid.
                            string innerXML = string.Format("<root>\r\n\t<DeleteItem>\r\n\t\t<object>\r\n{0}\t\t</object>\r\n\t</DeleteItem>\r\n</root>",
                                string.Format("\t\t\t<table name=\"{0}\" column=\"{1}\" value=\"{2}\" LastSyncReceivedAnchor=\"{3}\" ReplicationQueueUid=\"{4}\" />\r\n", tableName, primaryKeyColumnNames[0], uid2, -1, Guid.Empty));

                            List<Guid> removedQueueUids = new List<Guid>();
                            ApplyDeleteItem(cacheMachineUid, isUpload, innerXML, removedQueueUids);
                        }
                        else if (isDeleted2 == 0)
                        {
                            List<string> sqlList = null;
                            List<string> undoSqlList = null;
                            List<object> key = null;

                            try
                            {
                                string indexName = string.Empty;
                                // HasOverrideUniqueIndex returns the override flag and the index
                                // name; a missing name throws into the catch below, so the element
                                // is recorded as failed.
                                bool overrideUniqueIndex = HasOverrideUniqueIndex(failedToCommitElement, primaryKeyColumnNames, out indexName);
                                if (string.IsNullOrEmpty(indexName))
                                {
                                    throw new Exception(string.Format("Unable to find unique index name. Exception information:{0}", failedToCommitElement.OuterXml));
                                }

                                if (overrideUniqueIndex)
                                {
                                    // Overridden indexes are handed to the five-argument overload
                                    // together with ctvsResults.
                                    HandleUniqueIndexException(cacheMachineUid, isUpload, failedToCommitElement, tableName, ctvsResults);
                                }
                                else
                                {
                                    bool objectExist = true;
                                    Guid creatorObjectUid = Guid.Empty;
                                    string originalName = tableName;
                                    bool mergeNewObjectExist = false;
                                    Guid mergeNewObjectUid = Guid.Empty;
                                    string mergeNewName = tableName;

                                    // The base name is the failed row's Name value from
                                    // ctvsResults when the table has a Name column and that value
                                    // is a string; otherwise it stays the table name.
                                    string columnName = ReplicationConfigUtil.GetColumns(tableName).FirstOrDefault(s => s.Equals("Name"));
                                    if (!string.IsNullOrEmpty(columnName))
                                    {
                                        object columnValue = ClientCacheManagerUtil.ColumnValue(tableName, uid, columnName, ctvsResults);
                                        if (columnValue != null && columnValue is string)
                                        {
                                            originalName = columnValue as string;
                                            mergeNewName = columnValue as string;
                                        }
                                    }

                                    // On upload the failed local row is the creator and the found
                                    // object the merge target; on download the roles swap. Both
                                    // casts throw InvalidCastException when the key is not a Guid,
                                    // which the catch below records.
                                    if (isUpload)
                                    {
                                        creatorObjectUid = (Guid)uid;
                                        mergeNewObjectUid = (Guid)uid2;
                                    }
                                    else
                                    {
                                        creatorObjectUid = (Guid)uid2;
                                        mergeNewObjectUid = (Guid)uid;
                                    }

                                    // Each uid is appended straight onto the base name in the
                                    // Guid's default hyphenated text form.
                                    originalName += creatorObjectUid.ToString();
                                    mergeNewName += mergeNewObjectUid.ToString();

                                    // Builds a root/MergeItem/object document with an empty queue
                                    // uid, ObjectExist true and MergeNewObjectExist false.
                                    string innerXML = string.Format("\t\t<object ReplicationQueueUid=\"{0}\" tableName=\"{1}\" ObjectUid=\"{2}\" MergeOriginalName=\"{3}\" MergeNewObjectUid=\"{4}\" MergeNewName=\"{5}\" ObjectExist=\"{6}\" MergeNewObjectExist=\"{7}\" />\r\n",
                                        Guid.Empty, tableName, creatorObjectUid, originalName, mergeNewObjectUid, mergeNewName, objectExist, mergeNewObjectExist);

                                    innerXML = string.Format("\t<{0}>{1}</{0}>", "MergeItem", innerXML);
                                    innerXML = string.Format("<{0}>\r\n{1}\r\n</{0}>", "root", innerXML);

                                    sqlList = new List<string>();
                                    undoSqlList = new List<string>();
                                    // The undo statements run before the merge, and the forward
                                    // statements run in the finally below, so they execute even if
                                    // the merge or removal throws.
                                    ReplicationExceptionUtil.GenerateUniqueIndexSql(tableName, indexName, sqlList, undoSqlList);
                                    ExecuteUniqueIndexSql(cacheMachineUid, isUpload, undoSqlList);

                                    ApplyDeleteOrMerge(cacheMachineUid, isUpload, innerXML);

                                    key = new List<object>();
                                    key.Add(uid);
                                    // Drops the failed row's pending changes by uid so they are
                                    // not committed again.
                                    ClientCacheManagerUtil.RemoveIChangeValues(tableName, primaryKeyColumnNames[0], key, ctvsResults);
                                }
                            }
                            finally
                            {
                                key = null;
                                undoSqlList = null;
                                ExecuteUniqueIndexSql(cacheMachineUid, isUpload, sqlList);
                                sqlList = null;
                            }
                        }

                        // Added once, and only when the delete, override or merge completed
                        // without throwing.
                        if (!commitItemElements.Contains(failedToCommitElement))
                        {
                            commitItemElements.Add(failedToCommitElement);
                        }
                    }
                    catch (Exception ex)
                    {
                        Framework.Util.Logging.LogException(Logger, string.Format("Error occurs in {0}", GetType().ToString()), ex);
                        // Matches an existing entry by the exception's full ToString text, message
                        // and stack trace included; the exception is not rethrown, so the next
                        // element is still processed.
                        ExceptionInfo exceptionInfo = exceptions.Find(s => s.FaultException.ToString().Equals(ex.ToString()));
                        if (exceptionInfo == null)
                        {
                            exceptionInfo = new ExceptionInfo(ex, failedToCommitElement.OuterXml);
                            exceptions.Add(exceptionInfo);
                        }
                        else
                        {
                            // Records each failing element's OuterXml once per exception entry.
                            if (!exceptionInfo.FailedToCommitItems.Exists(s => s.Equals(failedToCommitElement.OuterXml)))
                            {
                                exceptionInfo.FailedToCommitItems.Add(failedToCommitElement.OuterXml);
                            }
                        }
                    }
                }
            }

            // True when at least one group existed, even if every element failed and landed in
            // exceptions.
            return retVal;
        }

        /// <summary>
        /// Get merge item
        /// </summary>
        protected List<XmlElement> GetMergeItem(Guid cacheMachineUid, bool isUpload, List<XmlElement> mergeElements, int mergeType)
        {
            // Keeps, in input order, the elements whose ValidateMergeItem result equals mergeType;
            // an unparsable ObjectUid or MergeNewObjectUid is passed as Guid.Empty.
            List<XmlElement> results = (from s in mergeElements
                                        where mergeType == ValidateMergeItem(cacheMachineUid, isUpload, s.GetAttribute("tableName"),
                                            (!_format.TryParse(s.GetAttribute("ObjectUid"), out Guid objectUid)) ? Guid.Empty : objectUid,
                                            (!_format.TryParse(s.GetAttribute("MergeNewObjectUid"), out Guid mergeNewObjectUid)) ? Guid.Empty : mergeNewObjectUid)
                                        select s).ToList();
            return results;
        }
    }
}
