/*
 * Handles commit failures, builds cache-table queries and fetches raw attachment changes for a
 * replication sync. HandleCommitException reads a failed-commit XML report and passes each failure
 * category to its own handler. It then rebuilds the pending delete list and merges corrected rows
 * back into the shared change results. CreateCacheTable, GetJoinContext and HasFullReplicatedTable
 * turn the object detail document and the sync anchors into CacheTable descriptors.
 * RetrieveRawAttachment runs a child ReplicationCacheTables to fetch RawAttachment rows for
 * attachments found among the download changes. Several methods read and write the class's
 * sync-anchor and date properties, so calls can change values that later calls depend on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ApplicationServer.Interfaces;
using cyviRix.FrameworkBO.Replication;
using static cyviRix.FrameworkBO.Replication.ClientCacheManager;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Xml;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// Serves as the base class for retrieving sync objects for replication.
    /// </summary>
    public abstract partial class ReplicationDataRetriever : IReplicationDataRetriever
    {
        //Handling some commonly expected SQL Exceptions because we can fix them easily
        protected bool HandleCommitException(Guid cacheMachineUid, bool isUpload, int retry, List<ICacheTableValues> ctvsResults,List<string> committedTables, string failedToCommitXML, ref string deleteOrMergeInfo)
        {
            // Returns true if any of the three constraint handlers reports a completed merge,
            // since their results are combined with OR. deleteOrMergeInfo is replaced on every
            // path: it is set to empty when nothing is left to delete, and otherwise rebuilt from
            // the delete items that are still pending.
            bool isMergeProcessDone = false;

            // Retries are capped: once retry reaches 4, or the report is not a
            // FailedToCommitTables document, the method returns false and clears the pending
            // delete info without parsing anything.
            if (retry >= 4 || string.IsNullOrEmpty(failedToCommitXML) || !failedToCommitXML.StartsWith("<FailedToCommitTables>"))
            {
                deleteOrMergeInfo = string.Empty;
                return isMergeProcessDone;
            }

            XmlDocument document = new XmlDocument();
            List<XmlElement> elements;

            XmlDocument dom = new XmlDocument();
            List<XmlElement> delElements = null;

            List<ICacheTableValues> remCtvs = new List<ICacheTableValues>();
            List<ExceptionInfo> exceptions = new List<ExceptionInfo>();

            try
            {
                // The report is filtered against deleteOrMergeInfo before parsing. The same
                // root-element check is then repeated, because the filtered result may no longer
                // be a FailedToCommitTables document.
                failedToCommitXML = RemoveSuccessfulCommitDeleteOrMergeItem(failedToCommitXML, ref deleteOrMergeInfo);
                if (string.IsNullOrEmpty(failedToCommitXML) || !failedToCommitXML.StartsWith("<FailedToCommitTables>"))
                {
                    deleteOrMergeInfo = string.Empty;
                    return isMergeProcessDone;
                }

                // Pending deletes are loaded only when the info is a root document. Each
                // root/DeleteItem/object element becomes an entry the handlers below can add to or
                // change through the ref parameter.
                if (!string.IsNullOrEmpty(deleteOrMergeInfo) && deleteOrMergeInfo.StartsWith("<root>"))
                {
                    dom.LoadXml(deleteOrMergeInfo);
                    delElements = dom.SelectNodes("root/DeleteItem/object").OfType<XmlElement>().ToList();
                }

                // An empty list is used when no delete info was parsed, so the handlers and the
                // rebuild below never receive null.
                if (delElements == null)
                {
                    delElements = new List<XmlElement>();
                }

                document.LoadXml(failedToCommitXML);
                List<XmlElement> updateCtvElement = null;

                // The failure categories are handled in a fixed order: missing data rows, then
                // unique index conflicts, then foreign keys. Each handler works on the same
                // ctvsResults list, so a later handler sees any changes made by an earlier one.
                elements = document.SelectNodes("FailedToCommitTables/MissingDataRow_Constraint/object").OfType<XmlElement>().ToList();
                isMergeProcessDone |= HandleMissingDataConstraintException(cacheMachineUid, isUpload, ctvsResults, committedTables, elements, ref delElements);

                elements = document.SelectNodes("FailedToCommitTables/UNIQUEINDEX_Constraint/table").OfType<XmlElement>().ToList();
                // The unique-index handler also returns the table elements whose rows must be
                // rewritten. The replacement rows are collected in remCtvs and merged into
                // ctvsResults in the finally block.
                isMergeProcessDone |= HandleUniqueIndexException(cacheMachineUid, isUpload, ctvsResults, elements, exceptions, out updateCtvElement);
                if (updateCtvElement != null && updateCtvElement.Count() > 0)
                {
                    UniqueIndexExceptionUpdateResult(ctvsResults, updateCtvElement, remCtvs, ref delElements);
                }

                elements = document.SelectNodes("FailedToCommitTables/FOREIGNKEY_Constraint/table").OfType<XmlElement>().ToList();
                isMergeProcessDone |= HandleForeignKeyConstraintException(cacheMachineUid, isUpload, ctvsResults, committedTables, elements);

                // The delete document is rebuilt only when there are items, because Aggregate
                // throws on an empty sequence.
                if (delElements != null && delElements.Count() > 0)
                {
                    // With one item this yields "<root>", a newline, a tab, "<DeleteItem>", then
                    // two tabs, the object's OuterXml and a newline, followed by a tab,
                    // "</DeleteItem>", a newline and "</root>".
                    deleteOrMergeInfo = string.Format("<{0}>\r\n\t<{1}>{2}\t</{1}>\r\n</{0}>", 
                        "root",                
                        "DeleteItem",
                        delElements.Select(s => "\t\t" + s.OuterXml + "\r\n").Aggregate((current, next) => current + next));
                }
                else
                {
                    deleteOrMergeInfo = string.Empty;
                }
            }
            finally
            {
                elements = null;
                document = null;
                delElements = null;
                dom = null;

                try
                {
                    // The consolidation runs in finally, so it also runs on the early return after
                    // filtering. In that case remCtvs is still empty and the block does nothing.
                    if (remCtvs != null && remCtvs.Count() > 0)
                    {
                        //this is to consolidate the changes.
                        List<ICacheTableValues> tmpCtvs = ctvsResults.Join(remCtvs
                            , s => s.TableName
                            , t => t.TableName
                            , (s,t) => t).ToList();
                        // tmpCtvs holds each replacement entry whose table name also appears in
                        // ctvsResults. A table that appears twice in ctvsResults yields its
                        // replacement twice.
                        if (tmpCtvs != null && tmpCtvs.Count() > 0)
                        {
                            foreach (var ctv in tmpCtvs)
                            {
                                // The merge targets the first result entry with the same table
                                // name.
                                ICacheTableValues searchCtv = ctvsResults.Find(s => s.TableName.Equals(ctv.TableName));
                                if (searchCtv != null && searchCtv.Values.Count() > 0)
                                {
                                    // Rows are matched only on the first primary key column. Its
                                    // ordinal indexes the object[] row values, so for a key at
                                    // ordinal 0, rows with equal element 0 count as the same row.
                                    int pkOrdinal = ReplicationConfigUtil.GetPropertyOrdinal(ctv.TableName, ReplicationConfigUtil.GetPrimaryKeyColumns(ctv.TableName)[0]);
                                    // The intersection is cloned before the target list is
                                    // cleared. Clearing searchCtv.Values would otherwise empty a
                                    // sequence the new list is still built from.
                                    List<IChangeValues> interSec = ClientCacheManagerUtil.Clone(ctv.Values.Intersect(searchCtv.Values
                                            , (s,t) => ((object[])s.Values)[pkOrdinal].Equals(((object[])t.Values)[pkOrdinal])).ToList());
                                    if (interSec != null && interSec.Count() > 0)
                                    {
                                        searchCtv.Values.Clear();
                                        searchCtv.Values.AddRange(interSec);
                                    }
                                    else
                                    {
                                        // With no rows in common, the replacement entry is passed
                                        // to StoreResults rather than replacing existing rows.
                                        ClientCacheManagerUtil.StoreResults(ctv, ctvsResults);
                                    }
                                }
                                else
                                {
                                    ClientCacheManagerUtil.StoreResults(ctv, ctvsResults);
                                }
                            }
                            // Replacement entries for tables not yet in ctvsResults are stored as
                            // new results.
                            ClientCacheManagerUtil.StoreResults(remCtvs.Except(tmpCtvs).ToList(), ctvsResults);
                        }
                        else
                        {
                            ClientCacheManagerUtil.StoreResults(remCtvs, ctvsResults);
                        }
                    }
                }
                catch
                {
                    //ignore
                }
                // Any exception during consolidation is swallowed in the catch above, so a failed
                // merge leaves ctvsResults partly updated while the method still returns the
                // handlers' result.
                remCtvs = null;
            }

            return isMergeProcessDone;
        }

        /// <summary>
        /// Create the cache table cache table for replication
        /// </summary>
        /// <param name="cacheMachineUid">Cache machine uid</param>
        /// <param name="isUpload">True if upload, otherwise false for download</param>
        /// <param name="tableName">Name of a table being replicated</param>
        /// <param name="selectByColumn">column to select the value</param>
        /// <param name="objectUid">object uid to replicate for the table</param>
        /// <param name="itemToProcess">Item to replicate</param>
        /// <param name="ctvsResults">Change results for all tables</param>
        /// <param name="machineName">Cache machine name</param>
        /// <param name="cacheTables">Cache tables to be used to retrieve change tables</param>
        /// <param name="parentObjects">Parent object values(guids or int values)</param>
        protected void CreateCacheTable(Guid cacheMachineUid, bool isUpload, string tableName, string keyColumn, string selectByColumn, Guid objectUid,
            IReplicationRelation itemToProcess, List<ICacheTableValues> ctvsResults, out string machineName, out List<ICacheTable> cacheTables, out Dictionary<string, List<object>> parentObjects)
        {
            // Builds a single CacheTable for one table. A row filter on the object uid is used
            // only when no join context applies. When a join context is returned, parentObject and
            // columnProperty stay empty and parentObjects stays empty, so the join XML alone
            // decides which rows are selected.
            machineName = Environment.MachineName;
            cacheTables = new List<ICacheTable>();
            parentObjects = new Dictionary<string, List<object>>();

            //select by column and key column
            string parentObject = string.Empty;
            string columnProperty = string.Empty;

            //join context
            string joinContext = GetJoinContext(cacheMachineUid, tableName, isUpload);

            if (string.IsNullOrEmpty(joinContext))
            {
                // The filter is built when either the given uid passes IsObjectValid or the object
                // detail document holds tables.
                if (IsObjectValid(objectUid) || IsObjectDetailXMLValid)
                {
                    // selectByColumn takes priority over keyColumn. The chosen name is used both
                    // as the dictionary key and as the column property.
                    parentObject = !string.IsNullOrEmpty(selectByColumn) ? selectByColumn : keyColumn;
                    columnProperty = parentObject;

                    List<object> objectUids = new List<object>();

                    // Uids listed for this table in the object detail XML come first.
                    // ObjectDetailXMLToKeyValues returns null when the table is not listed, which
                    // the ?? turns into an empty range.
                    if (IsObjectDetailXMLValid)
                    {
                        objectUids.AddRange(ObjectDetailXMLToKeyValues(tableName) ?? new List<object>());
                    }

                    // objectUid is appended only if it is not already among the detail uids, so
                    // the filter list has no duplicate of it.
                    if (!objectUids.Exists(s => s.Equals(objectUid)))
                    {
                        objectUids.Add(new Guid(objectUid.ToString()));
                    }

                    parentObjects.Add(parentObject, objectUids);
                }
            }

            //select column
            List<string> selectColumn = BuildAttachmentContentSizeSelectedColumn(cacheMachineUid, isUpload, itemToProcess == null ? null : itemToProcess.ThrottleAttachments
                                                                                , tableName, !string.IsNullOrEmpty(joinContext));

            //process start up sync anchor
            long processSyncReceivedAnchor = ProcessSyncReceivedAnchor == null ? -1 : ProcessSyncReceivedAnchor.Value;

            //server date if table is full replicated
            object serverDate = null;
            // GetObjectLastSync fills the per-table server date, anchor and dates. These travel
            // alongside the process-wide values in the CacheTable below.
            DateTime? processStartDateTime = null;
            DateTime? lastExternalSyncDate = null;
            long? processSyncReceivedAnchorTable = null;
            DateTime? lastSyncDateTable = null;
            // When ProcessSyncReceivedAnchor has no value, -1 is passed as the process anchor on
            // the next line.
            GetObjectLastSync(tableName, out serverDate, out processSyncReceivedAnchorTable, out lastSyncDateTable, out processStartDateTime, out lastExternalSyncDate);

            cacheTables.Add(new CacheTable(tableName, LastSyncReceivedAnchor,
                columnProperty, parentObject, true, _changeContextToExclude, selectColumn,
                joinContext, processSyncReceivedAnchor, serverDate, processStartDateTime, lastExternalSyncDate
                , processSyncReceivedAnchorTable, lastSyncDateTable, QueryOptimizeOption));
        }

        /// <summary>
        /// Create the cache table cache table for replication
        /// </summary>
        /// <param name="cacheMachineUid">Cache machine uid</param>
        /// <param name="isUpload">True if upload, otherwise false for download</param>
        /// <param name="tableName">Name of a table being replicated</param>
        /// <param name="selectByColumn">column to select the value</param>
        /// <param name="objectValues">Object values to replicate(guids or int values)</param>
        /// <param name="itemToProcess">Item to replicate</param>
        /// <param name="ctvsResults">Change results for all tables</param>
        /// <param name="machineName">Cache machine name</param>
        /// <param name="cacheTables">Cache tables to be used to retrieve change tables</param>
        /// <param name="parentObjects">Parent object values(guids or int values)</param>
        protected void CreateCacheTable(Guid cacheMachineUid, bool isUpload, string tableName, string keyColumn, string selectByColumn, List<object> objectValues,
            IReplicationRelation itemToProcess, List<ICacheTableValues> ctvsResults, out string machineName, out List<ICacheTable> cacheTables, out Dictionary<string, List<object>> parentObjects)
        {
            //to make thing simple, this only handles one parent object
            parentObjects = new Dictionary<string, List<object>>();

            //select by column and key column
            string parentObject = string.Empty;
            string columnProperty = string.Empty;


            // Unlike the Guid overload, this overload always builds a column filter and never uses
            // a join context; it passes string.Empty for it.
            parentObject = !string.IsNullOrEmpty(selectByColumn) ? selectByColumn : keyColumn;
            columnProperty = parentObject;

            List<object> objectUids = new List<object>();

            // Only Guid elements of objectValues are kept. Int or other values are dropped, so a
            // list with no Guids produces a filter with an empty value list.
            objectUids.AddRange(objectValues.OfType<Guid>().Select(value => { return new Guid(value.ToString()); }).ToArray().OfType<object>());

            // The dictionary has exactly one key, the filter column, so a single parent object is
            // handled per call.
            parentObjects.Add(parentObject, objectUids);


            cacheTables = new List<ICacheTable>();

            List<string> selectColumn = BuildAttachmentContentSizeSelectedColumn(cacheMachineUid, isUpload, itemToProcess == null ? null : itemToProcess.ThrottleAttachments
                                                                                , tableName, false);
            long processSyncReceivedAnchor = ProcessSyncReceivedAnchor == null ? -1 : ProcessSyncReceivedAnchor.Value; ;
            // parentObject and columnProperty hold the same column name here, so the order they
            // are passed in has no effect on the values.
            cacheTables.Add(new CacheTable(tableName, LastSyncReceivedAnchor,
                parentObject, columnProperty, true, _changeContextToExclude, selectColumn,
                string.Empty, processSyncReceivedAnchor, null, LastSyncDate,null,null,null, QueryOptimizeOption));
            
            machineName = Environment.MachineName;
        }

        /// <summary>
        /// Generate a cache join context xml
        /// </summary>
        /// <param name="cacheMachineUid">Cache machine uid</param>
        /// <param name="tableName">Name of the table to get the join document</param>
        /// <param name="isUpload">True if upload, otherwise falseif download</param>
        protected string GetJoinContext(Guid cacheMachineUid,string tableName, bool isUpload)
        {
            string joinDocOut = string.Empty;
            // A join context is built only for downloads to a machine that does not replicate
            // everything, and only for tables with search paths or a forced relationship. In every
            // other case the empty string is returned.
            if (!isUpload && !IsReplicateEverything(cacheMachineUid))
            {
                if (ReplicationConfigUtil.HasSearchPaths(DBInfo.ReplicatedTablesDocument, tableName)
                    || ReplicationConfigUtil.HasForcedRelationship(tableName, DBInfo.ReplicationJoinContextXml))
                {
                    // The attributes and parameter value set below are written onto the join
                    // document obtained from DBInfo before it is serialized.
                    XmlDocument joinDoc = DBInfo.ReplicationJoinContextXml;
                    string mainDbName = ReplicationConfigUtil.GetDBForTable(_dbContext.Database, "ListCacheMachine");
                    joinDoc.DocumentElement.SetAttribute("MainDBName", mainDbName);

                    bool hasFullReplicatedTable = HasFullReplicatedTable();
                    joinDoc.DocumentElement.SetAttribute("HasFullReplicatedTables", hasFullReplicatedTable.ToString());

                    // When some tables are fully replicated and this retriever has no anchor yet
                    // (at most -1), the anchor and dates are taken from the first object detail
                    // table whose anchor parses above -1. A table without the attribute parses to
                    // 0 and also qualifies.
                    if (hasFullReplicatedTable && LastSyncReceivedAnchor <= -1)
                    {
                        XmlElement objectDetailelement = _objectDetailDocument.SelectNodes("tables/table").OfType<XmlElement>()
                               .FirstOrDefault(s =>
                                {
                                    long lastSyncAnchor = 0;
                                    long.TryParse(s.GetAttribute("LastSyncReceivedAnchor"), out lastSyncAnchor);
                                    return lastSyncAnchor > -1;
                                });
                        if (objectDetailelement != null)
                        {
                            long receivedAnchor = LastSyncReceivedAnchor;
                            // TryParse overwrites receivedAnchor even on failure, setting it to 0,
                            // so the anchor adopted is always the element's parsed value or 0.
                            long.TryParse(objectDetailelement.GetAttribute("LastSyncReceivedAnchor"), out receivedAnchor);
                            LastSyncReceivedAnchor = receivedAnchor;

                            // On a parse failure TryParse yields DateTime.MinValue. The result is
                            // applied to LastSyncDate only if IsValidDate accepts it, so an
                            // invalid attribute leaves the property unchanged.
                            DateTime lastSyncDate = LastSyncDate == null ? ReplicationUtil.FirstInstallDate : LastSyncDate.Value;
                            DateTime.TryParse(objectDetailelement.GetAttribute("LastSyncDate"), out lastSyncDate);
                            if (IsValidDate(lastSyncDate))
                            {
                                LastSyncDate = lastSyncDate;
                            }

                            // LastExternalSyncDate is handled like LastSyncDate. The element's
                            // LastExternalSyncDate attribute replaces the prepared default, and
                            // the result is applied only if IsValidDate accepts it.
                            DateTime? lastExternalSyncDate = GetLastExternalSyncDate(tableName);
                            lastSyncDate = lastExternalSyncDate == null ? ReplicationUtil.FirstInstallDate : lastExternalSyncDate.Value;
                            DateTime.TryParse(objectDetailelement.GetAttribute("LastExternalSyncDate"), out lastSyncDate);
                            if (IsValidDate(lastSyncDate))
                            {
                                LastExternalSyncDate = lastSyncDate;
                            }
                        }
                    }

                    // The join document must contain a CacheMachineUid parameter element.
                    // Otherwise the cast result is null and setting its value throws.
                    string xpath = string.Format("tables/parameters/parameter[@name=\"{0}\"]", "CacheMachineUid");
                    XmlElement cacheMachineUidParameter = (XmlElement)joinDoc.SelectSingleNode(xpath);
                    cacheMachineUidParameter.SetAttribute("value", cacheMachineUid.ToString());

                    joinDocOut = joinDoc.OuterXml;
                }
            }
            return joinDocOut;
        }

        /// <summary>
        /// Retrieve raw attachment changes
        /// </summary>
        /// <param name="cacheMachineUid">Cache machine uid</param>
        /// <param name="isUpload">True if upload, otherwise false for download</param>
        /// <param name="ctvsResults">Changes result</param>
        /// <param name="saveData">True if save data, otherwise false</param>
        protected void RetrieveRawAttachment(Guid cacheMachineUid, bool isUpload, List<ICacheTableValues> ctvsResults, bool saveData)
        {
            // Raw attachments are fetched only on download for a machine that does not replicate
            // everything. They are fetched only when Attachment changes exist in ctvsResults.
            if (!isUpload && !IsReplicateEverything(cacheMachineUid))
            {
                //raw attachment
                ICacheTableValues attachmentCacheTableResult = ClientCacheManagerUtil.GetICacheTableValues("Attachment", ctvsResults);
                if (attachmentCacheTableResult != null)
                {

                    //start from term of old sync versions
                    List<IChangeValues> attchmentChanges = attachmentCacheTableResult.Values.Where(s => (s.Operation.Equals(ChangeValueOperations.Inserted)
                        || s.Operation.Equals(ChangeValueOperations.Updated))
                        && s.ChangeVersion != null && s.ChangeVersion.Value > 0).ToList();

                    // processCtvsResults is reused by both passes and cleared after each one. Each
                    // pass therefore starts with an empty list.
                    List<ICacheTableValues> processCtvsResults = new List<ICacheTableValues>();
                    // The .Value reads on this and the other RawAttachment properties below
                    // require those properties to have values when this method is called.
                    long newSyncReceivedAnchor = NewSyncReceivedAnchor_RawAttachment.Value;
                    // The keys to fetch are inserted or updated attachments with a positive change
                    // version. Keys whose RawAttachment rows are already in ctvsResults are
                    // removed, so nothing is fetched twice.
                    List<object> attachmentObjects = ClientCacheManagerUtil.KeyValue("Attachment", DBInfo.GetPrimaryKey("Attachment")[0], true, attchmentChanges)
                                                                                            .Except(ClientCacheManagerUtil.KeyValue("RawAttachment"
                                                                                                , DBInfo.GetPrimaryKey("RawAttachment")[0], true, ctvsResults)).Distinct().ToList();

                    if (attachmentObjects.Count() > 0)
                    {
                        // This first pass resumes from the stored RawAttachment sync date and
                        // anchor.
                        RetrieveRawAttachment(cacheMachineUid, isUpload, LastSyncDate_RawAttachment.Value, ProcessStartDateTime.Value, LastSyncReceivedAnchor_RawAttachment.Value
                                                                    , ref newSyncReceivedAnchor, attachmentObjects, processCtvsResults, saveData);
                        // The new anchor is recorded only once per retriever, the first time the
                        // fetch returns an anchor above 0. Later passes and calls leave it as it
                        // is.
                        if (!IsNewSyncReceivedAnchor_RawAttachmentInit.HasValue && newSyncReceivedAnchor > 0)
                        {
                            NewSyncReceivedAnchor_RawAttachment = newSyncReceivedAnchor;
                            IsNewSyncReceivedAnchor_RawAttachmentInit = true;
                        }

                        // When saveData is true, the rows have already been saved through the
                        // SyncTableEvent handler, so they are not added to ctvsResults.
                        if (!saveData)
                        {
                            ClientCacheManagerUtil.StoreResults(processCtvsResults, ctvsResults);
                        }
                        ClientCacheManagerUtil.ClearResults(processCtvsResults);
                    }

                    //now try the left over attachments
                    attchmentChanges = attachmentCacheTableResult.Values.Where(s => (s.Operation.Equals(ChangeValueOperations.Inserted)
                        || s.Operation.Equals(ChangeValueOperations.Updated))
                        && (s.ChangeVersion == null || s.ChangeVersion.Value < 0)).ToList();
                    // The second pass covers changes with no version or a negative one. The same
                    // exclusion against RawAttachment keys already in ctvsResults is applied.
                    attachmentObjects = ClientCacheManagerUtil.KeyValue("Attachment", DBInfo.GetPrimaryKey("Attachment")[0], true, attchmentChanges)
                                                                                            .Except(ClientCacheManagerUtil.KeyValue("RawAttachment"
                                                                                                , DBInfo.GetPrimaryKey("RawAttachment")[0], true, ctvsResults)).Distinct().ToList();

                    if (attachmentObjects.Count() > 0)
                    {
                        // These attachments have no usable version, so they are fetched from the
                        // first install date with anchor -1, which covers their whole history.
                        RetrieveRawAttachment(cacheMachineUid, isUpload, ReplicationUtil.FirstInstallDate, ProcessStartDateTime.Value, -1
                                                                    , ref newSyncReceivedAnchor, attachmentObjects, processCtvsResults, saveData);
                        if (!IsNewSyncReceivedAnchor_RawAttachmentInit.HasValue && newSyncReceivedAnchor > 0)
                        {
                            NewSyncReceivedAnchor_RawAttachment = newSyncReceivedAnchor;
                            IsNewSyncReceivedAnchor_RawAttachmentInit = true;
                        }

                        if (!saveData)
                        {
                            ClientCacheManagerUtil.StoreResults(processCtvsResults, ctvsResults);
                        }
                        ClientCacheManagerUtil.ClearResults(processCtvsResults);
                    }
                }
            }
        }

        /// <summary>
        /// Checks if there is a fully replicated table
        /// </summary>
        protected bool HasFullReplicatedTable()
        {
            // A fully replicated table is an object detail table whose anchor parses to 0 or less;
            // a missing attribute counts as 0. The result is true only when some tables, but not
            // all of them, are fully replicated. For example, anchors -1, 5 and 7 give 1 of 3,
            // which is true; all -1 gives false.
            bool hasFullReplicatedTable = false;
            List<XmlElement> fullReplicatedElements = null;
            try
            {
                long totalElements = _objectDetailDocument.SelectNodes("tables/table").Count;

                fullReplicatedElements = _objectDetailDocument.SelectNodes("tables/table").OfType<XmlElement>()
                               .Where(s =>
                               {
                                   long lastSyncAnchor = 0;
                                   long.TryParse(s.GetAttribute("LastSyncReceivedAnchor"), out lastSyncAnchor);
                                   return lastSyncAnchor <= 0;
                               }).ToList();
                hasFullReplicatedTable = fullReplicatedElements.Count() > 0 && fullReplicatedElements.Count() < totalElements;
            }
            finally
            {
                if (!hasFullReplicatedTable)
                {
                    fullReplicatedElements = null;
                }
            }

            return hasFullReplicatedTable;
        }

        /// <summary>
        /// Gets the object detail XML used as the update filter
        /// </summary>
        protected string WriteUpdateFilter(string tableName, bool isUpload)
        {
            // On download, the whole object detail document is the filter, but only when it has at
            // least one table.
            string update = string.Empty;
            if (!isUpload)
            {
                if (_objectDetailDocument != null && _objectDetailDocument.SelectNodes("tables/table").OfType<XmlElement>().Any())
                {
                    update = _objectDetailDocument.OuterXml;
                }
            }

            if (string.IsNullOrEmpty(update))
            {
                // Uploads and documents without tables fall back to an empty tables document
                // rather than an empty string.
                update = "<tables/>";
            }

            return update;
        }

        /// <summary>
        /// Fetches RawAttachment rows for the given attachment keys through a child
        /// ReplicationCacheTables, and reports its new anchor through newSyncReceivedAnchor.
        /// Nothing happens for an empty key list, and the ref anchor is then left unchanged.
        /// </summary>
        protected void RetrieveRawAttachment(Guid cacheMachineUid, bool isUpload, DateTime lastSyncDate, DateTime syncDate, long lastSyncReceivedAnchor
                                                    , ref long newSyncReceivedAnchor, List<object> keyValues, List<ICacheTableValues> ctvsResults, bool saveData)
        {
            if (keyValues.Count() > 0)
            {
                using (ReplicationCacheTables replCtvs = new ReplicationCacheTables())
                {
                    // In save mode, ctvsResults is cleared first and rows are written by the
                    // SaveData handler as each table syncs. The handler is detached in finally, so
                    // it is removed even after a failure.
                    if (saveData)
                    {
                        ClientCacheManagerUtil.ClearResults(ctvsResults);
                        replCtvs.SyncTableEvent += replCtvs.SaveData;
                    }
                    try
                    {
                        // The child copies this retriever's root, sync and process state, but
                        // takes the caller's date and anchor. Its own RawAttachment anchors are
                        // reset so that it does not start a nested raw attachment fetch of its
                        // own.
                        replCtvs.OverrideReplicatedInfo = false;
                        replCtvs.RootTable = RootTable;
                        replCtvs.RootUid = RootUid;
                        replCtvs.SyncInitialized = SyncInitialized;
                        replCtvs.LastSyncDate = lastSyncDate;
                        replCtvs.LastSyncReceivedAnchor = lastSyncReceivedAnchor;
                        replCtvs.IsGlobalReplicationDone = IsGlobalReplicationDone;
                        replCtvs.ProcessStartDateTime = ProcessStartDateTime;
                        // The process anchor is looked up for the database holding RawAttachment.
                        // An exception is thrown if that database has no entry.
                        replCtvs.ProcessSyncReceivedAnchor = GetProcessSyncVersion(_dbContext, "RawAttachment");
                        replCtvs.ProcessSyncReceivedAnchors = ProcessSyncReceivedAnchors;
                        replCtvs.NewSyncReceivedAnchor_RawAttachment = -1;
                        replCtvs.LastSyncReceivedAnchor_RawAttachment = -1;
                        replCtvs.LastSyncDate_RawAttachment = ReplicationUtil.FirstInstallDate;

                        replCtvs.GetChanges(Servers
                            , cacheMachineUid, isUpload, "RawAttachment", string.Empty
                                , keyValues, false, lastSyncDate, lastSyncReceivedAnchor, string.Empty
                                , ctvsResults);
                        

                        // On download, the child's new anchor is copied back only when the child
                        // initialized it. Otherwise the caller's value is kept.
                        if (!isUpload)
                        {
                            if (replCtvs.IsNewSyncReceivedAnchor_RawAttachmentInit != null)
                            {
                                newSyncReceivedAnchor = replCtvs.NewSyncReceivedAnchor_RawAttachment.Value;
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        // The exception is logged and rethrown, so the caller sees the original
                        // failure.
                        Logging.LogException("Error occurs in RetrieveRawAttachment.\r\n", exp);
                        throw;
                    }
                    finally
                    {
                        if (saveData)
                        {
                            replCtvs.SyncTableEvent -= replCtvs.SaveData;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the object detail XML, or an empty tables document if it is not valid.
        /// </summary>
        /// <param name="objectDetailXML">Object detail XML</param>
        protected void SetObjectDetailXML(string objectDetailXML)
        {
            // The document is always replaced. Input that does not start with "<tables" becomes an
            // empty tables document, while input with that prefix that is not well-formed makes
            // LoadXml throw.
            _objectDetailDocument = new XmlDocument();
            if (!string.IsNullOrEmpty(objectDetailXML) && objectDetailXML.StartsWith("<tables"))
            {
                _objectDetailDocument.LoadXml(objectDetailXML);
            }
            else
            {
                _objectDetailDocument.LoadXml("<tables/>");
            }
        }

        /// <summary>
        /// Returns IGrouping of object values based on object details xml
        /// </summary>
        protected List<IGrouping<string, XmlElement>> GetObjectDetailXML()
        {
            //IGrouping is used with no intention of a group key. I am using the group key as the table name for easy searchability.
            if (!IsObjectDetailXMLValid)
            {
                return null;
            }

            // Table elements are grouped by their name attribute, so a table listed several times
            // yields one group holding all its elements. Null is returned when
            // IsObjectDetailXMLValid is false.
            return _objectDetailDocument.SelectNodes("tables/table").OfType<XmlElement>().GroupBy(s => s.GetAttribute("name")).ToList();
        }

        /// <summary>
        /// Convert entire object detail xml into list of guids
        /// </summary>
        /// <param name="tableName">Name of the table to retrieve values</param>
        protected List<object> ObjectDetailXMLToKeyValues(string tableName)
        {
            List<object> keyValues = null;
            // This reads the grouping without a null check. The caller in this document checks
            // IsObjectDetailXMLValid first, because the grouping is null when that check fails.
            IGrouping<string, XmlElement> objectDetails = GetObjectDetailXML().Where(s => s.Key.Equals(tableName)).FirstOrDefault();
            if (objectDetails != null)
            {
                // Every ObjectUid attribute must be a Guid string. A missing or malformed value
                // makes new Guid throw a FormatException.
                keyValues = objectDetails.Select(s => { return new Guid(s.GetAttribute("ObjectUid")); }).OfType<object>().ToList();
            }
            return keyValues;
        }

        /// <summary>
        /// Returns the process start-up anchor for the database that holds tableName. It throws
        /// when ProcessSyncReceivedAnchors has no entry for that database.
        /// </summary>
        protected long GetProcessSyncVersion(IDBContext dbContext,string tableName)
        {
            //get the processSyncReceivedAnchor based on database
            string database = ReplicationConfigUtil.GetDBForTable(dbContext.Database, tableName);
            long processSyncReceivedAnchor;
            if (!ProcessSyncReceivedAnchors.TryGetValue(database, out processSyncReceivedAnchor))
            {
                throw new Exception(string.Format("Unable to find current sync version in process start up sync versions for table='{0}', database='{1}'.", tableName, dbContext.Database));
            }
            return processSyncReceivedAnchor;
        }
    }
}
