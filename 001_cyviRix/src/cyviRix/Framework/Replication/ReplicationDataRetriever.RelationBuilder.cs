/*
 * Builds the ordered lists of ReplicationRelation entries that drive a replication run for a cache
 * machine. It walks foreign-key references taken from the rule configuration XML and DBInfo
 * metadata. GetTablesToProcess starts at one table and takes in the tables that reference it, then
 * the upcast parent table, then each referencing table's own chain of dependencies. All of these
 * passes share one visited Hashtable, so a table or FK pair is handled at most once per top-level
 * call. GetThingsIDependOn and GetThingsThatDependOnMe queue relations whose key values come from
 * cache table values already fetched. The attachment helpers size-cap attachment columns and split
 * queued keys into throttled and exempt groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using ApplicationServer.Interfaces;
using AppService.Core;
using AutoMapper;
using Dapper;
using Ionic.Zip;
using Neo.Core;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Types;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Configuration;
using cyviRix.FrameworkBO.Replication;
using cyviRix.FrameworkBO.Security;
using cyviRix.FrameworkBO.Util;
using log4net;
using cyviRix.Prm.BusinessObject;
using Path = System.IO.Path;
using StreamReader = System.IO.StreamReader;
using StreamWriter = System.IO.StreamWriter;
using System.ServiceModel;
using System.IO;

namespace cyviRix.Framework.Replication
{
    public abstract partial class ReplicationDataRetriever : IReplicationDataRetriever
    {
        #region "Methods and Functions"
        #region ReplicationRelation builder

        //Method to populate final list of Replication relations to be run.
        protected void GetTablesToProcess(IDBContext dbContext, Guid cacheMachineUid, bool isUpload, string tableName, string keyColumn, List<ReplicationRelation> listOfQueries)
        {
            //Following list is to track tables in the cache machine config list.
            List<string> nonAdminTables = DBInfo.NonAdminTables;
            //global hastable - this is the synchronize point for all pairs referenced on, e.g. tableX[keyColumn]
            //all calls share one global hastable!!!
            Hashtable visited = new Hashtable();
            // The first pass runs with walkDependency false, so only the direct references to
            // tableName are appended. The seed relation carries sequence -1, so it is never
            // inserted into the list itself.
            GetTablesToProcess(dbContext, cacheMachineUid, isUpload, new ReplicationRelation(tableName, keyColumn, tableName, keyColumn, null, -1), listOfQueries, visited, false);

            // Pull in the new table's parent table.
            string parentTableName = "";
            string parentTablePrimaryKeyColumnName = "";
            // Both ref strings stay empty when no parent is found and the method returns false.
            bool foundParentTable = DBInfo.GetUpcastToParentTable(tableName, ref parentTableName, ref parentTablePrimaryKeyColumnName);

            // Collects each distinct FK table name once, in first-seen order; each one gets its
            // own dependency walk below.
            List<string> referencingTableNames = new List<string>();
            if (foundParentTable)
            {
                // Instead of calling GetTablesToProcess on the Parent table, we'll call it on the new table (e.g.,
                // Request, not Patient), because the GetTablesToProcess implementation will automatically
                // pull in the parent table also.
                List<ReplicationRelation> parentChangeQueries = new List<ReplicationRelation>();
                // The parent relations go into a separate list so that only they feed
                // referencingTableNames. Because visited is shared, any table already marked by
                // the first pass is not walked again here.
                GetTablesToProcess(dbContext, cacheMachineUid, isUpload, new ReplicationRelation(parentTableName, parentTablePrimaryKeyColumnName, parentTableName, parentTablePrimaryKeyColumnName, null, -1), parentChangeQueries, visited, false);

                // Now that we have the parent table, add it to the queries along with the new table's
                // changes, which should be the first entry in the list of queries
                listOfQueries.AddRange(parentChangeQueries);

                // In this branch only the parent-derived relations supply names; the relations
                // from the first pass are not used for the walk below.
                foreach (ReplicationRelation s in parentChangeQueries)
                {
                    // See if we've already used this table.
                    string referencingTableName = s.FKTableName;
                    // string.Equals is ordinal and case-sensitive, so names that differ only in
                    // case are treated as two tables.
                    if (!referencingTableNames.Exists(
                        delegate(string s_) { return s_.Equals(referencingTableName); }))
                    {
                        referencingTableNames.Add(referencingTableName);
                    }
                }
            }
            else
            {
                // listOfQueries is never cleared, so any entries the caller placed in it also
                // contribute names here.
                foreach (ReplicationRelation s in listOfQueries)
                {
                    // See if we've already used this table.
                    string referencingTableName = s.FKTableName;
                    if (!referencingTableNames.Exists(
                        delegate(string s_) { return s_.Equals(referencingTableName); }))
                    {
                        referencingTableNames.Add(referencingTableName);
                    }
                }
            }

            foreach (string referencingTable in referencingTableNames)
            {
                // Only the first primary-key column is used. The recursive call looks the key up
                // again, so this value only shapes the seed relation.
                string pkColumnName = DBInfo.GetPrimaryKey(referencingTable)[0];
                List<ReplicationRelation> additionalTablesToProcess = new List<ReplicationRelation>();
                // With walkDependency true, the recursion follows references transitively. Each
                // relation that has a real sequence is inserted at the front of
                // additionalTablesToProcess as the recursion unwinds.
                GetTablesToProcess(dbContext, cacheMachineUid, isUpload, new ReplicationRelation(referencingTable, pkColumnName, referencingTable, pkColumnName, null, -1), additionalTablesToProcess, visited, true);

                // The results are appended after everything already queued, so dependency walks
                // always come after the direct and parent relations.
                if (additionalTablesToProcess.Count > 0)
                {
                    listOfQueries.AddRange(additionalTablesToProcess);
                }
            }
        }

        /// <summary>
        /// This recursive worker marks the FK-side table as visited, queries the rule config for
        /// every reference to that table's key, and queues or descends into each one that
        /// ShouldFollow accepts.
        /// </summary>
        protected void GetTablesToProcess(IDBContext dbContext, Guid cacheMachineUid, bool isUpload, ReplicationRelation tableToProcess, List<ReplicationRelation> listOfQueries, Hashtable visited, bool walkDependency)
        {
            string tableName = tableToProcess.FKTableName;
            // The key comes from the table's primary key and not from tableToProcess.FKColumn, so
            // the visited entry is per table whichever column led here.
            string keyColumn = DBInfo.GetPrimaryKey(tableName)[0];

            // For example, table Order with key OrderId gives "Order_OrderId". A second visit to
            // Order through any column then returns at once.
            string relation = string.Format("{0}_{1}", tableName, keyColumn);

            if (visited.ContainsKey(relation))
            {
                return;
            }
            else
            {
                visited[relation] = true;
            }

            XPathNavigator navigator = DBInfo.RuleConfigDocument.CreateNavigator();
            // Matches reference elements under any table's child node whose foreignTable and
            // foreign attributes name this table and its key, and which carry no SelfReferencing
            // attribute.
            string descendants = string.Format("tables/table/child/reference[@foreignTable='{0}' and @foreign='{1}' and not(@SelfReferencing)]", tableName, keyColumn);
            XPathExpression xpath = navigator.Compile(descendants);
            // Sorts by the owning table's numeric Sequence attribute, largest first. Combined with
            // the front insertion below, this reverses the order in the final list.
            xpath.AddSort("../../@Sequence", XmlSortOrder.Descending, XmlCaseOrder.None, "", XmlDataType.Number);

            XPathNodeIterator rs = navigator.Select(xpath);

            while (rs.MoveNext())
            {
                XmlElement reference = rs.Current.UnderlyingObject as XmlElement;
                int tableSequence = PRMReplicationUtil.GetTableSequence(reference);
                string referencingTableName = DBInfo.ReferencingTableName(reference);
                string referencingColumnName = DBInfo.ReferencingColumnName(reference);
                string referencedTableName = DBInfo.ReferencedTableName(reference);
                string referencedColumnName = DBInfo.ReferencedColumnName(reference);
                if (!DBInfo.SelfReferencing(reference))
                {
                    // The referenced table is passed as the source and the referencing table as
                    // the target. Relations that ShouldFollow rejects are neither queued nor
                    // walked.
                    if (ShouldFollow(dbContext, cacheMachineUid, isUpload, referencedTableName, referencingTableName, true, false))
                    {
                        // A relation is a duplicate only when all four table and column names
                        // match.
                        if (!listOfQueries.Exists(
                            delegate(ReplicationRelation s)
                            {
                                return s.PKTableName.Equals(referencedTableName) && s.PKColumn.Equals(referencedColumnName) && s.FKTableName.Equals(referencingTableName) && s.FKColumn.Equals(referencingColumnName);
                            }))
                        {
                            // The referencing table becomes the FK side and this table the PK
                            // side. The sequence comes from the config, and the key list is null.
                            ReplicationRelation newRelation = new ReplicationRelation(referencingTableName, referencingColumnName, referencedTableName, referencedColumnName, null, tableSequence);
                            if (walkDependency)
                            {
                                // Trace: seed A has references from B1 (Sequence 5) and B2
                                // (Sequence 3), and B1 is referenced by C. B1 is visited first,
                                // and C is inserted before it, giving [C]. Then B1 is inserted,
                                // giving [B1, C]. Then B2 is inserted, giving [B2, B1, C].
                                // Siblings end in ascending sequence, and each parent sits ahead
                                // of its children.
                                GetTablesToProcess(dbContext, cacheMachineUid, isUpload, newRelation, listOfQueries, visited, walkDependency);
                            }
                            else // I have include validation for multiple FK references from one table to another (SelfRef out doesn't add yet)
                            {
                                // The four-part key lets two different FK columns from one table
                                // to this table produce two entries. Each entry is still added
                                // only once across every pass that shares visited.
                                relation = string.Format("{0}_{1}_{2}_{3}", newRelation.FKTableName, newRelation.FKColumn, newRelation.PKTableName, newRelation.PKColumn);

                                if (!visited.ContainsKey(relation))
                                {
                                    listOfQueries.Add(newRelation);
                                    visited[relation] = true;
                                }
                            }
                        }
                    }
                }
            }

            // Only dependency walks insert the relation being processed. Top-level seeds carry -1
            // and are skipped.
            if (walkDependency == true)
            {
                if (tableToProcess.Sequence > -1)
                {
                    if (!listOfQueries.Exists(
                        delegate(ReplicationRelation s)
                        {
                            return s.PKTableName.Equals(tableToProcess.PKTableName) && s.PKColumn.Equals(tableToProcess.PKColumn) && s.FKTableName.Equals(tableToProcess.FKTableName) && s.FKColumn.Equals(tableToProcess.FKColumn);
                        }))
                    {
                        // The relation is inserted at index 0 after its children were handled,
                        // which puts it ahead of them.
                        listOfQueries.Insert(0, tableToProcess);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when downloading, the value passes IsObjectValid, the table is not an
        /// admin table for this machine, and the machine does not replicate everything. keyColumn
        /// is not read.
        /// </summary>
        protected bool WalkNonAdminTableDependency(IDBContext dbContext, Guid cacheMachineUid, bool isUpload, string tableName, string keyColumn, object objectValue)
        {
            // The condition reduces to isUpload, or an invalid value, or an admin table.
            if (isUpload || (!IsObjectValid(objectValue) || (IsObjectValid(objectValue) && IsAdminTable(cacheMachineUid, tableName))) || IsAdminTable(cacheMachineUid, tableName))
            {
                return false;
            }
            // dbContext must be a DBContext instance, or the cast throws.
            ViewListCacheMachine cachinMachine = ReplicationUtil.GetCacheMachine((DBContext)dbContext, cacheMachineUid);
            if ((cachinMachine != null) && cachinMachine.ReplicateEverything)
            {
                //follow all relationships regardless of the keycolumn relationship.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only if every value passes. An empty list returns true, and the first
        /// failing value stops the loop.
        /// </summary>
        protected bool WalkNonAdminTableDependency(IDBContext dbContext, Guid cacheMachineUid, bool isUpload, string tableName, string keyColumn, List<object> objectValues)
        {
            foreach (object objectValue in objectValues)
            {
                if (!WalkNonAdminTableDependency(dbContext, cacheMachineUid, isUpload, tableName, keyColumn, objectValue))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null when no size cap applies or the table is neither Attachment nor
        /// RawAttachment. Otherwise returns one SQL select expression whose table prefix is left as
        /// {0} for a later string.Format.
        /// </summary>
        protected List<string> BuildAttachmentContentSizeSelectedColumn(Guid cacheMachineUid, bool isUpload, bool? throttleAttachment, string tableName, bool limitContentSizeCheck)
        {
            List<string> _result = null;
            int? contentSize = AttachmentContentSize(cacheMachineUid, isUpload, throttleAttachment, tableName);

            if (contentSize != null)
            {
                string contentSizeLimit = string.Empty;
                // When true, rows whose ct.[LimitContentSize] is 0 escape the cap, while NULL or
                // nonzero values are still capped. The final query must define the alias ct.
                string limitCheck = limitContentSizeCheck ? string.Format(" ({0}.[{1}] <> 0 OR {0}.[{1}] IS NULL) AND ", "ct", "LimitContentSize") : " ";

                if (tableName.Equals("Attachment"))
                {
                    _result = new List<string>();
                    // It is impossible to pass in the tablename at here the string will be used later in the process
                    contentSizeLimit = string.Format("CASE WHEN" + limitCheck + "{2}.[{0}] > {1} THEN -1 ELSE {2}.[{0}] END AS [{0}]",
                        "AttachmentContentSize",
                        contentSize.Value,
                        "<<<<TABLEPREFIX_HOLDER>>>>");

                }
                else if (tableName.Equals("RawAttachment"))
                {
                    _result = new List<string>();
                    // It is impossible to pass in the tablename at here the string will be used later in the process
                    contentSizeLimit = string.Format("CASE WHEN" + limitCheck + "DATALENGTH({2}.[{0}]) > {1} THEN cast(null as image) ELSE {2}.[{0}] END AS [{0}]",
                        "AttachmentContent",
                        contentSize.Value,
                        "<<<<TABLEPREFIX_HOLDER>>>>");
                }

                if (!string.IsNullOrEmpty(contentSizeLimit))
                {
                    // Only marker occurrences followed by ".[" are replaced, which covers every
                    // occurrence in both templates. Literal {0} could not be written earlier
                    // because that Format call would have consumed it.
                    contentSizeLimit = contentSizeLimit.Replace("<<<<TABLEPREFIX_HOLDER>>>>" + ".[", "{0}.[");
                    _result.Add(contentSizeLimit);
                }
            }

            return _result;
        }

        /// <summary>
        /// Returns a byte limit only for downloads of Attachment or RawAttachment when throttling
        /// is unset or true. Returns null for uploads, for other tables, when throttleAttachment is
        /// false, or when the machine replicates everything.
        /// </summary>
        protected int? AttachmentContentSize(Guid cacheMachineUid, bool isUpload, bool? throttleAttachment, string tableName)
        {
            int? _result = null;

            if (!isUpload)
            {
                if (tableName.Equals("Attachment") || tableName.Equals("RawAttachment"))
                {
                    // An unset throttle flag counts as throttled.
                    if (!throttleAttachment.HasValue || throttleAttachment.Value)
                    {
                        // Uses the retriever's own Context, not a context passed in by the caller.
                        DBContext dbc = (DBContext)this.Context;
                        ViewListCacheMachine cm = _ru.GetCacheMachine(dbc, cacheMachineUid);
                        // This is the default of 102400 bytes, kept when neither the machine nor
                        // the practice settings give a KB value.
                        _result = 102400;
                        // Practice settings are consulted only when the machine record is missing
                        // or its KB field is DBNull. Example: a practice value of 200 KB gives
                        // 204800 bytes.
                        if (cm == null || cm.IsDBNullValue("ReplicationAttachmentSizeKB"))
                        {
                            PracticeSettings pc = _ru.GetPracticeSettings(dbc);
                            if (pc != null && !pc.IsDBNullValue("ReplicationAttachmentSizeKB"))
                            {
                                _result = pc.ReplicationAttachmentSizeKB * 1024;
                            }
                        }
                        else
                        {
                            // Example: a machine value of 50 KB gives 51200 bytes.
                            _result = cm.ReplicationAttachmentSizeKB * 1024;
                        }
                        // ReplicateEverything removes the cap even after a value was computed
                        // above.
                        if (cm != null && cm.ReplicateEverything)
                        {
                            _result = null;
                        }
                    }
                }
            }
            return _result;
        }

        /// <summary>
        /// Follows this table's outgoing foreign keys to the parent rows it points at. Key values
        /// come from the cache results, and each parent relation is queued with the parent table
        /// passed first.
        /// </summary>
        protected void GetThingsIDependOn(Guid cacheMachineUid, bool isUpload, ReplicationRelation itemToProcess, Hashtable visited, List<ReplicationRelation> listOfQueries, List<ICacheTableValues> ctvsResults, List<ICacheTableValues> ctvsResults_All)
        {
            BulkSelectForRootSelfReferences(cacheMachineUid, isUpload, itemToProcess.FKTableName, itemToProcess.FKColumn, listOfQueries, ctvsResults, ctvsResults_All);
            List<string> selfReferences = ReplicationUtil.DBInfo.GetSelfReferences(itemToProcess.FKTableName);
            List<string> fkColumns = new List<string>();
            List<string> pkTables = new List<string>();
            List<string> pkColumns = new List<string>();
            // GetForeignKeys fills three parallel lists; index i in each describes one foreign
            // key.
            _ru.DBInfo.GetForeignKeys(itemToProcess.FKTableName, fkColumns, pkTables, pkColumns);

            for (int i = 0; i < fkColumns.Count; i++)
            {
                // The last two flags here are false, false, while the reverse walk passes true,
                // false. The two directions are therefore judged differently.
                if (ShouldFollow(_dbContext, cacheMachineUid, isUpload, itemToProcess.FKTableName, pkTables[i], false, false))
                {
                    // Columns that GetSelfReferences lists for this table are not queued here.
                    if (!selfReferences.Exists(delegate(string s)
                    {
                        return s.Equals(fkColumns[i]);
                    }))
                    {
                        List<object> keyValues = GetKeyValues(itemToProcess.FKTableName, fkColumns[i], pkTables[i], pkColumns[i], ctvsResults, ctvsResults_All, visited);
                        AddToProcessQueue(pkTables[i], pkColumns[i], itemToProcess.FKTableName, fkColumns[i], keyValues, listOfQueries, ctvsResults_All);
                        // Copies the item's ThrottleAttachments onto queued relations that cover
                        // this FK pair in the reverse direction.
                        CopyContentSizeLimitAttribute(itemToProcess.FKTableName, fkColumns[i], pkTables[i], pkColumns[i], itemToProcess, listOfQueries);
                    }
                }
            }
        }

        /// <summary>
        /// Follows foreign keys from child tables that point at this table. The same column name
        /// from fkColumns[i] is passed for both sides, so this relies on the child's FK column
        /// having the name of the column it references here.
        /// </summary>
        protected void GetThingsThatDependOnMe(Guid cacheMachineUid, bool isUpload, ReplicationRelation itemToProcess, Hashtable visited, List<ReplicationRelation> listOfQueries, List<ICacheTableValues> ctvsResults, List<ICacheTableValues> ctvsResults_All)
        {
            List<string> fkTables = new List<string>();
            List<string> fkColumns = new List<string>();
            _ru.DBInfo.GetForeignKeysToMe(itemToProcess.FKTableName, fkTables, fkColumns);

            for (int i = 0; i < fkTables.Count; i++)
            {
                if (ShouldFollow(_dbContext, cacheMachineUid, isUpload, itemToProcess.FKTableName, fkTables[i], true, false))
                {
                    List<Object> keyValues = GetKeyValues(itemToProcess.FKTableName, fkColumns[i], fkTables[i], fkColumns[i], ctvsResults, ctvsResults_All, visited);
                    AddToProcessQueue(fkTables[i], fkColumns[i], itemToProcess.FKTableName, fkColumns[i], keyValues, listOfQueries, ctvsResults_All);
                    CopyContentSizeLimitAttribute(itemToProcess.FKTableName, fkColumns[i], fkTables[i], fkColumns[i], itemToProcess, listOfQueries);
                }
            }
        }

        /// <summary>
        /// Splits keyValuesToProcess into exempt keys, queued with ThrottleAttachments false, and
        /// the remaining keys, queued with the default. The caller's list loses the exempt keys
        /// through GetKeyValues. Example: for keys k1, k2 and k3 where k2 is exempt, two relations
        /// are queued: [k2] unthrottled and [k1, k3].
        /// </summary>
        protected void BuildContentSizeLimitExploreData(string referencingTableName, string referencingColumnName, string referencedTableName, string referencedColumnName, List<object> keyValuesToProcess, List<ReplicationRelation> listOfQueries, List<ICacheTableValues> ctvsResults_All)
        {
            ReplicationRelation itemToProcess;

            // Without a configured content-size limit for this referenced column, every key goes
            // into a single relation below.
            if (_ru.DBInfo.HasContentSizeLimitByReferenced(referencedTableName, referencedColumnName))
            {
                AttachmentContentSizeLimit contentSizeLimit = _ru.DBInfo.GetContentSizeLimitByReferenced(referencedTableName, referencedColumnName);
                if (contentSizeLimit != null)
                {
                    List<object> throttleAttachments = GetKeyValues(referencingTableName, referencingColumnName, referencedTableName, referencedColumnName, contentSizeLimit, keyValuesToProcess, ctvsResults_All);
                    // The returned list holds the exempt keys, which GetKeyValues has already
                    // removed from keyValuesToProcess. The Except here works on the list as it
                    // stands after that.
                    if (throttleAttachments.Count > 0)
                    {
                        List<object> noThrottleAttachments = throttleAttachments.Distinct().ToList();
                        if (noThrottleAttachments.Count > 0)
                        {
                            itemToProcess = new ReplicationRelation(referencingTableName, referencingColumnName, referencedTableName, referencedColumnName, noThrottleAttachments);
                            itemToProcess.ThrottleAttachments = false;
                            listOfQueries.Add(itemToProcess);
                            keyValuesToProcess = keyValuesToProcess.Except(throttleAttachments).Distinct().ToList();
                        }
                    }
                }
            }
            // Nothing is queued when every key was exempt or the list was empty.
            if (keyValuesToProcess.Count > 0)
            {
                itemToProcess = new ReplicationRelation(referencingTableName, referencingColumnName, referencedTableName, referencedColumnName, keyValuesToProcess);
                listOfQueries.Add(itemToProcess);
            }
        }

        /// <summary>
        /// Acts only on forced relationships. It overwrites the throttle flag of each queued
        /// relation that covers the pair in reverse and already has a non-null flag, so relations
        /// whose flag is null keep it.
        /// </summary>
        protected void CopyContentSizeLimitAttribute(string tableName, string fkColumn, string pkTable, string pkColumn, IReplicationRelation itemToProcess, List<ReplicationRelation> tablesToProcess)
        {
            if (itemToProcess != null)
            {
                if (_ru.DBInfo.HasForcedRelationship(pkTable, pkColumn, tableName, fkColumn))
                {
                    // AsQueryable over a List runs in memory, so the Where is ordinary LINQ to
                    // Objects filtering.
                    IQueryable<ReplicationRelation> queryableCollection = tablesToProcess.AsQueryable().Where(s => s.PKTableName.Equals(tableName) && s.PKColumn.Equals(fkColumn) && s.FKTableName.Equals(pkTable) && s.FKColumn.Equals(pkColumn));

                    foreach (ReplicationRelation relationToUpdate in queryableCollection)
                    {
                        if (relationToUpdate.ThrottleAttachments != null)
                {
                    relationToUpdate.ThrottleAttachments = itemToProcess.ThrottleAttachments;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each distinct non-empty Guid among the change values for the given keys, follows the
        /// configured SelectBys chains to decide whether that attachment is exempt. Returns the
        /// exempt keys and removes them from keyValuesToProcess. A null or empty key list returns
        /// an empty list.
        /// </summary>
        protected List<object> GetKeyValues(string referencingTableName, string referencingColumnName, string referencedTableName, string referencedColumnName, AttachmentContentSizeLimit contentSizeLimit, List<object> keyValuesToProcess, List<ICacheTableValues> ctvsResults_All)
        {
            List<object> throttleAttachmentIds = new List<object>();

            if (keyValuesToProcess != null && keyValuesToProcess.Count > 0)
            {
                List<IChangeValues> cvs = ClientCacheManagerUtil.GetIChangeValues(contentSizeLimit.ReferencingTableName, contentSizeLimit.ReferencingColumnName, keyValuesToProcess, ctvsResults_All);
                // Keeps only the SelectBys that start at the limit's referencing table; these are
                // the first hops of each chain.
                IQueryable<ForeignKeyInfo> queryableCollection1 = contentSizeLimit.SelectBys
    .Where(s => s.ReferencingTableName.Equals(contentSizeLimit.ReferencingTableName))
    .AsQueryable();
                List<ContentSizeLimit> throttleAttachments = new List<ContentSizeLimit>();
                IQueryable<ContentSizeLimit> queryableCollection2;

                foreach (IChangeValues cv in cvs)
                {
                    // A non-Guid column value reads as Guid.Empty and is skipped. A repeated Guid
                    // is evaluated only once.
                    Guid throttleAttachmentId = GetKeyValue(contentSizeLimit.ReferencingTableName, contentSizeLimit.ReferencingColumnName, cv);
                    if (!throttleAttachmentId.Equals(Guid.Empty) && !throttleAttachments.Exists(s => s.KeyValue.Equals(throttleAttachmentId)))
                    {
                        ContentSizeLimit throttleAttachment = new ContentSizeLimit(throttleAttachmentId);
                        throttleAttachments.Add(throttleAttachment);
                        foreach (ForeignKeyInfo selectBy in queryableCollection1)
                        {
                            // Each hop can set the shared ContentSizeLimit's flag to false; no hop
                            // sets it back to true.
                            GetKeyValues(cv, selectBy, throttleAttachment, contentSizeLimit, ctvsResults_All);
                        }
                    }
                }

                // A flag that is still null, because no value column was checked, or true keeps
                // the key throttled.
                queryableCollection2 = throttleAttachments.Where(s => s.ThrottleAttachments.HasValue && !s.ThrottleAttachments.Value).AsQueryable();
                foreach (ContentSizeLimit content in queryableCollection2)
                {
                    if (!throttleAttachmentIds.Exists(delegate(object s) { return s.Equals(content.KeyValue); }))
                    {
                        throttleAttachmentIds.Add(content.KeyValue);
                    }
                    // This mutates the caller's list in place.
                    keyValuesToProcess.Remove(content.KeyValue);
                }
            }
            return throttleAttachmentIds;
        }

        /// <summary>
        /// Follows one hop from a change value to the row it references. If that table has no value
        /// checks, it recurses through the next SelectBys; otherwise it tests the configured value
        /// columns and may mark the attachment exempt.
        /// </summary>
        protected void GetKeyValues(IChangeValues changeValue, ForeignKeyInfo selectBy, ContentSizeLimit throttleAttachment, AttachmentContentSizeLimit contentSizeLimit, List<ICacheTableValues> ctvsResults_All)
        {
            Object referencedKeyValue = GetKeyValue(selectBy.ReferencedTableName, selectBy.ReferencingColumnName, changeValue);

            // A missing or non-Guid reference ends this branch without changing the flag.
            if (referencedKeyValue.Equals(Guid.Empty))
            {
                return;
            }

            IChangeValues changeValue_;
            try
            {
                changeValue_ = ClientCacheManagerUtil.GetIChangeValues(selectBy.ReferencedTableName, selectBy.ReferencedColumnName, referencedKeyValue, ctvsResults_All);
            }
            catch (Exception ex)
            {
                // The message names both ends of the hop and the key, and the rethrow passes the
                // original exception on unchanged.
                Util.Logging.LogException(Logger, string.Format("Error occurs in " + this.GetType().ToString() + " [{0}, {1}], [{2}, {3}], key={4}",
                    selectBy.ReferencingTableName,
                    selectBy.ReferencingColumnName,
                    selectBy.ReferencedTableName,
                    selectBy.ReferencedColumnName,
                    referencedKeyValue), ex);
                throw;
            }

            // No cached row for the referenced key ends the branch.
            if (changeValue_ == null)
            {
                return;
            }

            // When the reached table has no value checks, the chain continues through the
            // SelectBys starting there, and the return skips the checks below.
            if (!contentSizeLimit.SelectByValueOfs.Exists(s => s.ReferencingTableName.Equals(selectBy.ReferencedTableName)))
        {
                IQueryable<ForeignKeyInfo> queryableCollection2 = contentSizeLimit.SelectBys
                .Where(s => s.ReferencingTableName.Equals(selectBy.ReferencedTableName))
                .AsQueryable();

                foreach (ForeignKeyInfo selectBy_ in queryableCollection2)
            {
                    GetKeyValues(changeValue_, selectBy_, throttleAttachment, contentSizeLimit, ctvsResults_All);
            }

            return;
        }

            IQueryable<ForeignKeyInfo> queryableCollection3 = contentSizeLimit.SelectByValueOfs
        .Where(s => s.ReferencingTableName.Equals(selectBy.ReferencedTableName))
        .AsQueryable();
            if (queryableCollection3 != null && queryableCollection3.Count() > 0)
        {
                foreach (ForeignKeyInfo selectBy_ in queryableCollection3)
                {
                    object selectByValue = ClientCacheManagerUtil.ColumnValue(selectBy_.ReferencingTableName, selectBy_.ReferencingColumnName, changeValue_);
                    try
                    {
                        Type type = ReplicationConfigUtil.GetPropertyType(selectBy_.ReferencingTableName, selectBy_.ReferencingColumnName);
                        // Only date-like and bool columns are tested. A null date or a false bool
                        // marks the attachment exempt, and other types leave the flag alone.
                        if (type == typeof(DateTime) || type == typeof(NeoDate) || type == typeof(PrmDateTime))
                        {
                            if (selectByValue == null || selectByValue == DBNull.Value)
                {
                    throttleAttachment.ThrottleAttachments = false;
                }
            }
                        else if (type == typeof(bool))
                        {
                            // Unboxing a null or DBNull value to bool throws. The empty catch
                            // absorbs that and any type-lookup failure, leaving the flag
                            // unchanged.
                            if (!((bool)selectByValue))
                            {
                                throttleAttachment.ThrottleAttachments = false;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns Guid.Empty for any value that is not a boxed Guid, including null and DBNull.
        /// </summary>
        protected Guid GetKeyValue(string tableName, string columnName, IChangeValues cv)
        {
            Guid _result = Guid.Empty;

            object columnValue = ClientCacheManagerUtil.ColumnValue(tableName, columnName, cv);
            if (columnValue is Guid) { _result = (Guid)columnValue; }
            return _result;
        }

        /// <summary>
        /// Reads the URI of the master server.
        /// </summary>
        protected string GetServerURI()
        {
            return Servers.MasterServer.GetURI;
        }

        #endregion
        #endregion
    }
}
