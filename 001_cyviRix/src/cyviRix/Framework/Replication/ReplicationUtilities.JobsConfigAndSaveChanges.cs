/*
 * Runs a cache machine's replication work against a database context: it picks the next queued
 * job, saves batches of changed rows, keeps the per-machine patient filter up to date, assigns
 * external IDs and loads or validates a cache machine's configuration. Each public method wraps
 * its work in a TaskManagerUsing scope built from this type, the method name, the context and the
 * machine name. Most database work runs a named stored procedure through an ObjectContext taken
 * from the context, usually with an 1800 timeout value. SaveChanges keeps a fixed order: lock,
 * apply deletes and merges, then commit the rows. The only shared state in this part is _myUid,
 * which GetCacheMachineUid fills once and then reuses.
 */
using Neo.Core.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using System.IO;
using cyviRix.Prm.BusinessObject;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.Net;
using cyviRix.Framework.Util;
using cyviRix.Framework.Service;
using Neo.Core;
using cyviRix.Framework.NeoWrapper;
using Neo.Database;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Replication;


namespace cyviRix.Framework.Replication
{
    public partial class ReplicationUtilities : IReplicationUtilities, IDisposable
    {
        /// <summary>
        /// Returns false when the queue view yields no usable job; otherwise fills the outputs from
        /// one chosen job and returns true. deleteOrMergeXML is built from every Merge and Delete
        /// row in the fetched list, not only from the chosen job, so a caller gets the whole
        /// pending delete and merge set together with the job it is about to process.
        /// </summary>
        public bool LoadJobs(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isGlobalReplicationComplete, out Guid replicationQueueUid, out ReplicationQueueAction jobAction, out ReplicationQueueStatus jobStatus, out string tableName, out object lastCopiedObject, out long? lastCopiedObjectSyncReceivedAnchor, out DateTime? lastCopiedObjectModifiedDate, out bool syncInitialized, out DateTime lastSyncDate, out DateTime lastExternalSyncDate, out long lastSyncReceivedAnchor, out string objectDetailXML, out string deleteOrMergeXML)
        {
            using (TaskManagerUsing tmu = new TaskManagerUsing(new TaskBase(this.GetType(), "LoadJobs", dbContext, machineName, null), true))
            {
                PRMReplicationUtil ru = PRMReplicationUtil.Instance(dbContext);
                // Every out parameter gets a default before any early return, so a false result
                // still leaves defined values: empty Guid and strings, Insert and NotProcessed,
                // null for the last copied object, and the install date for both sync dates.
                replicationQueueUid = Guid.Empty;
                jobAction = ReplicationQueueAction.Insert;
                jobStatus = ReplicationQueueStatus.NotProcessed;
                tableName = string.Empty;
                lastCopiedObject = null;
                lastCopiedObjectSyncReceivedAnchor = null;
                lastCopiedObjectModifiedDate = null;
                lastSyncDate = ru.FirstInstallDate;
                lastExternalSyncDate = ru.FirstInstallDate;
                lastSyncReceivedAnchor = -1;
                // The anchor has just been set to -1, so this evaluates -1 == 0 and
                // syncInitialized starts as false.
                syncInitialized = lastSyncReceivedAnchor == 0;
                objectDetailXML = string.Empty;
                deleteOrMergeXML = string.Empty;

                using (ObjectContext oc = dbContext.GetObjectContext(this.GetType().ToString()))
                using (new ObjectContextUnloadType(oc, new System.Type[] { typeof(UDFViewReplicationJob), typeof(ReplicationQueue) }))
                {
                    // The parameters are name and value pairs in one flat array. The as-cast turns
                    // a result of any other type into null, and the next check treats that the
                    // same as an empty list.
                    IEntityObjectList<UDFViewReplicationJob> eol = oc.FetchEntityListWithTimeout("Replication_LoadJobs", 1800, new object[] { "@cacheMachineUid", cacheMachineUid, "@IsGlobalReplicationComplete", isGlobalReplicationComplete }) as IEntityObjectList<UDFViewReplicationJob>;

                    if (eol == null || eol.Count <= 0)
                    {
                        return false;
                    }

                    // pick the first Insert job (or the first job if one is not found)
                    UDFViewReplicationJob job = null;
                    // FindFirst filters on the integer value of Insert. If it finds nothing, the
                    // first row is used. If FindFirst or the indexer throws, job becomes null and
                    // the method returns false instead of propagating the error.
                    try
                    {
                        job = eol.FindFirst("Action = {0}", new object[] { (int)ReplicationQueueAction.Insert });

                        if (job == null)
                        {
                            job = eol[0];
                        }
                    }
                    catch
                    {
                        job = null;
                    }

                    if (job == null)
                    {
                        return false;
                    }

                    replicationQueueUid = job.ReplicationQueueUid;
                    jobAction = (ReplicationQueueAction)job.Action;
                    jobStatus = (ReplicationQueueStatus)job.Status;
                    tableName = job.TableName;
                    lastSyncDate = (DateTime)job.LastSyncDate;
                    lastExternalSyncDate = (DateTime)job.LastExternalSyncDate;
                    syncInitialized = job.SyncInitialized;
                    lastSyncReceivedAnchor = job.LastSyncReceivedAnchor;
                    objectDetailXML = job.ObjectDetailXml;

                    // Only Insert jobs carry a resume point. For other actions, lastCopiedObject
                    // and its anchor and modified date keep their null defaults.
                    if (jobAction == ReplicationQueueAction.Insert)
                    {
                        // A DB-null LastCopiedObject means copying has not started, so
                        // ReplicationConstants.GuidFirstObject is used as the start. Otherwise the
                        // stored value is converted to the property type of the table's first
                        // primary key column.
                        lastCopiedObject = job.IsDBNullValue("LastCopiedObject") ? (object)ReplicationConstants.GuidFirstObject : ReplicationConfigUtil.ChangeType(job.LastCopiedObject, ReplicationConfigUtil.GetPropertyType(tableName, ReplicationConfigUtil.GetPrimaryKeyColumns(tableName)[0]));
                        if (!job.IsDBNullValue("LastCopiedObjectSyncReceivedAnchor"))
                        {
                            lastCopiedObjectSyncReceivedAnchor = job.LastCopiedObjectSyncReceivedAnchor;
                        }
                        if (!job.IsDBNullValue("LastCopiedObjectModifiedDate"))
                        {
                            lastCopiedObjectModifiedDate = (DateTime?)job.LastCopiedObjectModifiedDate;
                        }
                    }

                    // The query runs over the full fetched list. Count() enumerates it once for
                    // the check and Select enumerates it again to build the text.
                    var mergeJobs = from UDFViewReplicationJob s in eol
                                    where s.Action.Equals((int)ReplicationQueueAction.Merge)
                                    select s;

                    string itemString = string.Empty;
                    if (mergeJobs != null && mergeJobs.Count() > 0)
                    {
                        // Each merge row becomes one object element with its values formatted into
                        // the attributes. Aggregate with a null seed concatenates the lines; when
                        // there are rows, the result is a non-null string.
                        itemString = mergeJobs.Select(s => string.Format("\t\t<object ReplicationQueueUid=\"{0}\" tableName=\"{1}\" ObjectUid=\"{2}\" MergeOriginalName=\"{3}\" MergeNewObjectUid=\"{4}\" MergeNewName=\"{5}\" ObjectExist=\"{6}\" MergeNewObjectExist=\"{7}\" />\r\n", s.ReplicationQueueUid, s.TableName, s.ObjectUid, s.MergeOriginalName, s.MergeNewObjectUid, s.MergeNewName, s.ObjectExist, s.MergeNewObjectExist)).Aggregate<string, string>(null, (current, next) => current + next);
                        if (!string.IsNullOrEmpty(itemString))
                        {
                            // The merge lines are wrapped in a MergeItem element, which therefore
                            // comes before any DeleteItem in the final document.
                            deleteOrMergeXML = string.Format("\t<{0}>{1}</{0}>", "MergeItem", itemString);
                        }
                    }

                    var deleteJobs = from UDFViewReplicationJob s in eol
                                     where s.Action.Equals((int)ReplicationQueueAction.Delete)
                                     select s;

                    if (deleteJobs != null && deleteJobs.Count() > 0)
                    {
                        // Delete rows reuse itemString. It is reassigned here, so merge text
                        // cannot leak into the delete block.
                        itemString = deleteJobs.Select(delegate(UDFViewReplicationJob s)
                        {
                            // The column attribute holds the first primary key column of each
                            // row's own table, taken from ru.DBInfo, so deletes across several
                            // tables each name their own key column.
                            string primaryKey = ru.DBInfo.GetPrimaryKey(s.TableName)[0];
                            return string.Format("\t\t\t<table name=\"{0}\" column=\"{1}\" value=\"{2}\" LastSyncReceivedAnchor=\"{3}\" ReplicationQueueUid=\"{4}\" />\r\n", s.TableName, primaryKey, s.ObjectUid, s.LastSyncReceivedAnchor, s.ReplicationQueueUid);
                        }).Aggregate<string, string>(null, (current, next) => current + next);

                        if (!string.IsNullOrEmpty(itemString))
                        {
                            // The delete block is appended after the merge block. All delete rows
                            // share one inner object element, each as a table element carrying its
                            // table, key column, ObjectUid value, anchor and queue UID.
                            deleteOrMergeXML = deleteOrMergeXML + string.Format("\t<DeleteItem>\r\n\t\t<object>\r\n{0}\t\t</object>\r\n\t</DeleteItem>\r\n", itemString);
                        }
                    }

                    // The root wrapper is added only when at least one merge or delete item was
                    // written; otherwise deleteOrMergeXML stays empty, with no root element. For
                    // example, one delete row gives root, then DeleteItem, then object, then a
                    // single table element.
                    if (!string.IsNullOrEmpty(deleteOrMergeXML))
                    {
                        deleteOrMergeXML = string.Format("<{0}>\r\n{1}\r\n</{0}>", "root", deleteOrMergeXML);
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Returns true exactly when ReplicationMigration reports no error text; a null or empty
        /// message means change tracking is enabled. errorMsg carries that text out to the caller.
        /// </summary>
        public bool IsSqlChangeTrackingEnabled(IDBContext dbContext, string machineName, bool onCacheMachine, out string errorMsg)
        {
            errorMsg = string.Empty;
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "IsSqlChangeTrackingEnabled", dbContext, machineName, null), true))
            {
                errorMsg = ReplicationMigration.IsSqlChangeTrackingEnabled((DBContext)dbContext, onCacheMachine);
            }
            if (!string.IsNullOrEmpty(errorMsg))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the configuration XML the stored procedure gives for the cache machine. Because
        /// of the as-cast, a non-string scalar such as null or DBNull makes the method return null,
        /// not the empty string it starts with.
        /// </summary>
        public string LoadCacheMachineConfiguration(IDBContext dbContext, string machineName, Guid cacheMachineUid)
        {
            string clientConfigXml = string.Empty;
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "LoadCacheMachineConfiguration", dbContext, machineName, null), true))
            {
                using (ObjectContext oc = dbContext.GetObjectContext(this.GetType().ToString()))
                {
                    DbObjectContextCommand cmd = new DbObjectContextCommand("Replication_LoadCacheMachineConfiguration");
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.CommandTimeout = 1800;
                    cmd.AddParameter("@cacheMachineUid", cacheMachineUid);
                    clientConfigXml = oc.ExecuteScalar(cmd) as string;
                }
            }

            return clientConfigXml;
        }

        public bool ValidateCacheMachineConfig(IDBContext dbContext, string machineName, string cacheMachineConfig, out string errorMsg)
        {
            bool valid = false;
            errorMsg = string.Empty;
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "ValidateCacheMachineConfig", dbContext, machineName, null), true))
            {
                using (ObjectContext oc = dbContext.GetObjectContext(this.GetType().ToString()))
                using (DataSet ds = oc.DbDataStore.FetchDataSet("Replication_ValidateCacheMachineConfig", 1800, new object[] { "@itemXML", cacheMachineConfig }))
                {
                    // With no result table the method returns false and leaves errorMsg empty, so
                    // callers cannot rely on a message being present whenever the result is false.
                    if (ds.Tables.Count <= 0)
                    {
                        return false;
                    }

                    DataRow[] rows = ds.Tables[0].Select("Code NOT IS NULL");
                    // The configuration is valid only when no failure rows were selected. Two
                    // failures described as A and B give false with errorMsg "A,B".
                    valid = rows.Length == 0;
                    foreach (DataRow dr in rows)
                    {
                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            errorMsg = errorMsg + ",";
                        }
                        errorMsg = errorMsg + (dr["Description"] as string);
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Locks the object, applies deletes and merges, then commits the rows through
        /// ReplicationCommon.SaveChanges, merging outcomes from both steps into the out parameters.
        /// It returns true only if the commit reports Worked and neither step produced an
        /// exception. Fatal exceptions from either step are rethrown; other exceptions are returned
        /// through the exception parameter.
        /// </summary>
        public bool SaveChanges(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isUpload, string tableName, Guid objectUid, bool isSyncInitialized, long lastSyncReceivedAnchor, string masterServerName, IContext masterServer, List<ICacheTableValues> ctvsToProcess, string deleteOrMergeInfo, string lockObjectInfo, bool skipCreateConflictMessage, SqlQueryOptimize? queryOptimizeOption, string overrideQueryHintXML, out bool tryAgain, out Exception exception, out string failedToCommitXML, out List<Guid> deletedItems, out List<string> commitedTables)
        {
            bool success = false;
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "SaveChanges", dbContext, machineName, null), true))
            {
                // tryAgain starts as true and is overwritten only from the commit result, so any
                // non-fatal failure before that point asks the caller to retry.
                tryAgain = true;
                exception = null;
                failedToCommitXML = string.Empty;
                deletedItems = new List<Guid>();
                // commitedTables stays null unless the commit reports at least one table, so
                // callers must handle null as well as a list.
                commitedTables = null;
                log4net.ILog log = Util.Logging.MyAppLogger;

                // The lock is taken outside any try block, so an exception from LockObject leaves
                // the method before anything is applied.
                LockObject(dbContext, machineName, cacheMachineUid, isUpload, lockObjectInfo, log);

                try
                {
                    // deletedItems is filled in place here and extended later with the commit's
                    // deleted items, so the list covers both steps.
                    ApplyDeleteOrMerge(dbContext, machineName, cacheMachineUid, isUpload, deleteOrMergeInfo, deletedItems, out failedToCommitXML);
                }
                catch (Exception e)
                {
                    // Fatal exceptions always propagate. Any other exception from
                    // ApplyDeleteOrMerge, a ReplicationCommitException or not, is kept.
                    if (ReplicationExceptionUtil.IsFatalException(e))
                    {
                        throw;
                    }
                    else
                    {
                        exception = e;
                    }
                }

                // The event starts unsignaled and is handed to the commit. It is set only on the
                // fatal path below, just before the exception is rethrown.
                System.Threading.ManualResetEvent abortBatchRequested = new System.Threading.ManualResetEvent(false);

                using (DataSet ds = ClientCacheManagerUtil.ToDataSet(ctvsToProcess))
                {
                    ReplicationSaveResults results = null;
                    try
                    {
                        // The commit runs inside a WCFChannelOperationContext that receives
                        // faultedHandler for both of its handler arguments.
                        using (new Net.WCFChannelOperationContext(faultedHandler, faultedHandler))
                        {

                            // The commit receives the inverse of isUpload, along with the rows
                            // converted to a DataSet and the same delete and merge text already
                            // applied above.
                            results = ReplicationCommon.SaveChanges(((DBContext)dbContext), cacheMachineUid, !isUpload, tableName, objectUid, isSyncInitialized, lastSyncReceivedAnchor, skipCreateConflictMessage, queryOptimizeOption, overrideQueryHintXML, machineName, masterServerName, ds, deleteOrMergeInfo, ((PRMServerContext)masterServer), abortBatchRequested, log);
                        }
                        // An exception kept from ApplyDeleteOrMerge forces false even when the
                        // commit itself worked.
                        success = results.Worked && exception == null;
                        tryAgain = results.Retry;
                        if (results.Exception != null)
                        {
                            if (exception == null)
                            {
                                exception = results.Exception;
                            }
                            else
                            {
                                // When both steps failed, both exception texts are kept in a new
                                // ReplicationCommitException, joined by a line break.
                                exception = new ReplicationCommitException(exception.ToString() + "\r\n" + results.Exception.ToString());
                            }
                        }
                        // Combines the failed-to-commit XML from the delete and merge step with
                        // the XML reported by the commit.
                        failedToCommitXML = ReplicationExceptionUtil.FailedToCommitXML(failedToCommitXML, results.FailedToCommitXML);
                        if (results.DeletedItems != null && results.DeletedItems.Count > 0)
                        {
                            deletedItems.AddRange(results.DeletedItems);
                        }
                        if (results.CommitedTables != null && results.CommitedTables.Count > 0)
                        {
                            commitedTables = new List<string>(results.CommitedTables);
                        }

                    }
                    catch (Exception e)
                    {
                        // A fatal exception signals abortBatchRequested before rethrowing. Any
                        // other exception replaces an exception kept earlier and ends the method
                        // with false; tryAgain keeps its last value, which is the initial true if
                        // the commit call itself threw.
                        if (ReplicationExceptionUtil.IsFatalException(e))
                        {
                            // before rethrowing a fatal exception, set the abortBatchRequested
                            abortBatchRequested.Set();
                            throw;
                        }

                        success = false;
                        exception = e;
                        return success;
                    }
                    finally
                    {
                        // The results are disposed here on every exit: normal completion, the
                        // early return and a rethrow.
                        if (results != null)
                        {
                            results.Dispose();
                            results = null;
                        }
                    }
                }
            }
            return success;
        }

        public void AddToFilter(IDBContext dbContext, string machineName, Guid cacheMachineUid, string tableName, Guid objectUid, DateTime syncDate, DateTime expiredDate, long syncVersion)
        {
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "AddToFilter", dbContext, machineName, null), true))
            {
                using (ObjectContext oc = dbContext.GetObjectContext(this.GetType().ToString()))
                {
                    DbObjectContextCommand cmd = new DbObjectContextCommand("Replication_AddToFilter");
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.CommandTimeout = 1800;
                    cmd.AddParameter("@tableName", tableName);
                    cmd.AddParameter("@objectUid", objectUid);
                    cmd.AddParameter("@cacheMachineUid", cacheMachineUid);
                    cmd.AddParameter("@lastSyncDate", syncDate);
                    cmd.AddParameter("@expireDate", expiredDate);
                    cmd.AddParameter("@lastSyncReceivedAnchor", syncVersion);
                    oc.ExecuteNonQuery(cmd);
                }
            }
        }

        /// <summary>
        /// Caches the cache machine UID in _myUid. Guid.Empty means not loaded yet, so a lookup
        /// that itself returns Guid.Empty is repeated on the next call.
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
        /// Reads CacheMachineUid from the ViewListCacheMachine table of the dataset for this URL. A
        /// missing value or a value that is not a Guid yields Guid.Empty.
        /// </summary>
        public Guid GetCacheMachineUid(IDBContext dbContext, string machineName, string Url)
        {
            Guid result = Guid.Empty;
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "GetCacheMachineUid", dbContext, machineName, null), true))
            {
                using (PrmDataSet ds = GetCacheMachine(dbContext, machineName, Url))
                {
                    object cacheMachineUid = GetData(ds, "ViewListCacheMachine", "CacheMachineUid");
                    if (cacheMachineUid != null && cacheMachineUid is Guid)
                    {
                        result = (Guid)cacheMachineUid;
                    }
                }
            }
            return result;
        }

        public void DeleteProcessStartUpInfo(IDBContext dbContext, string machineName)
        {
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "DeleteProcessStartUpInfo", dbContext, machineName, null), true))
            {
                using (ObjectContext oc = dbContext.GetObjectContext(this.GetType().ToString()))
                {
                    DbObjectContextCommand cmd = new DbObjectContextCommand("Replication_DeleteProcessStartUpInfo");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.AddParameter("@URL", machineName);
                    oc.ExecuteNonQuery(cmd);
                }
            }
        }

        /// <summary>
        /// Acts only on the root server and only for tables listed in
        /// TablesThatMustHaveExternalIds. Each row whose external ID column is null or DBNull gets
        /// a new ID from GetExternalId.Start, written straight into that row's values, so the
        /// caller's objects change in place. Returns true when at least one ID was assigned.
        /// </summary>
        public bool PopulateExternalIDs(IDBContext dbContext, string machineName, ref List<ICacheTableValues> ctvsToProcess, out string externalIdXML)
        {
            externalIdXML = string.Empty;
            bool madeInsertion = false;

            using (new TaskManagerUsing(new TaskBase(this.GetType(), "PopulateExternalIDs", dbContext, machineName, null), true))
            {
                PRMReplicationUtil ru = PRMReplicationUtil.Instance(dbContext);
                // A non-root server makes no changes and returns false with empty XML.
                if (!ru.IsRootServer(dbContext))
                {
                    return false;
                }

                if (ctvsToProcess.Count <= 0)
                {
                    return false;
                }

                GetExternalId extarnalIds = null;
                try
                {
                    extarnalIds = new GetExternalId();

                    using (StringWriter stringWriter = new StringWriter())
                    using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
                    {
                        xmlWriter.WriteStartElement("tables");
                        foreach (ICacheTableValues ctv in ctvsToProcess)
                        {
                            string externalIdColumn = string.Empty;
                            // A table that is not listed, or is listed with a null or empty column
                            // name, is skipped.
                            if (ru.TablesThatMustHaveExternalIds.ContainsKey(ctv.TableName))
                            {
                                object ec = ru.TablesThatMustHaveExternalIds[ctv.TableName];
                                if (ec != null)
                                {
                                    externalIdColumn = (string)ec;
                                }
                            }

                            // if the current cache table values is not a table that must have external ids, then skip it
                            if (string.IsNullOrEmpty(externalIdColumn))
                            {
                                continue;
                            }

                            // lets get the index of the external id column
                            IEntityMap em = Neo.Core.Util.DefaultEntityMapFactory.SharedInstance.GetMap(ctv.TableName);
                            // The column position comes from the entity map's column order and is
                            // used to index each row's Values array. A configured column missing
                            // from the map stops processing with an exception naming both the
                            // column and the table.
                            int idIndex = em.Columns.ToList().IndexOf(externalIdColumn);
                            if (idIndex < 0)
                            {
                                throw new System.Exception(string.Format("ExternalID '{0}' column in table '{1}' does not exist.", externalIdColumn, ctv.TableName));
                            }

                            foreach (IChangeValues ce in ctv.Values)
                            {
                                // Only assign external ids when our current the id value is null
                                if (ce.Values[idIndex] == null || ce.Values[idIndex] == DBNull.Value)
                                {
                                    xmlWriter.WriteStartElement("table"); //start node

                                    xmlWriter.WriteAttributeString("name", ctv.TableName);
                                    // The row's first primary key column is looked up the same
                                    // way, and its value is cast to Guid for the XML.
                                    Guid primaryKeyValue = (Guid)ce.Values[em.Columns.ToList().IndexOf(em.PrimaryKeyColumns[0])];
                                    xmlWriter.WriteAttributeString("primaryColumn", em.PrimaryKeyColumns[0]);
                                    xmlWriter.WriteAttributeString("primaryKeyValue", primaryKeyValue.ToString());

                                    // Each new ID is taken one at a time, only for rows that still
                                    // lack one; rows that already have a value keep it.
                                    int id = (int)extarnalIds.Start(dbContext, ctv.TableName, externalIdColumn);
                                    ce.Values[idIndex] = id;

                                    madeInsertion = true;

                                    xmlWriter.WriteAttributeString("externalIdColumn", externalIdColumn);
                                    xmlWriter.WriteAttributeString("externalIdValue", id.ToString());

                                    xmlWriter.WriteEndElement();  //close node
                                }
                            }
                        }
                        xmlWriter.WriteEndElement();
                        // Closing the XML writer flushes the closing tables tag and any pending
                        // output into the StringWriter before its text is read.
                        xmlWriter.Close();

                        // The result looks like a tables element holding one table element per
                        // assigned ID, with name, primaryColumn, primaryKeyValue, externalIdColumn
                        // and externalIdValue attributes. When nothing was assigned, an empty
                        // string is returned instead of an empty tables element.
                        externalIdXML = madeInsertion ? stringWriter.ToString() : string.Empty;

                    }
                }
                finally
                {
                    extarnalIds = null;
                }
            }
            return madeInsertion;
        }

        /// <summary>
        /// Imports a patient into a cache.
        /// </summary>
        /// <param name="dbContext">The local Cache database context</param>
        /// <param name="machineName">Name of the cache machine</param>
        /// <param name="patientUid">The UID of the patient that should be imported</param>
        /// <param name="expiredDate">The expire date of the patient's filter entry</param>
        /// <remarks>
        /// It will add the patient to the filter table on the master server
        /// </remarks>
        public void PatientImport(IDBContext dbContext, string machineName, Guid patientUid, DateTime expiredDate, IContext masterServer)
        {
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "PatientImport", dbContext, machineName, null), true))
            {
                ServerRuntimeContext runtimeContext = ServerRuntimeContext.CurrentRuntimeContext;
                // A missing runtime context, or one with no replication clients, means this is not
                // a cache app server, so the call is refused.
                if (runtimeContext == null || runtimeContext.ReplicationClients.Count == 0)
                {
                    throw new ApplicationException("Import patient can only be called on a cache app server");
                }

                PRMServerContext server = (PRMServerContext)masterServer;

                string errorString = "";
                // Checks the master's database against this server's business object and framework
                // assembly versions and the local database version before any filter change is
                // made.
                DoVersionCheck(server.PrmDatabase, machineName, false, runtimeContext.GetAssemblyVersion("cyviRix.Prm.BusinessObject.dll"), runtimeContext.GetAssemblyVersion("Framework.dll"), runtimeContext.GetPRMDBVersion(dbContext), ref errorString);
                PRMReplicationUtil ru = PRMReplicationUtil.Instance(dbContext);
                // The cache machine UID is resolved from the local database by machine name, and
                // the filter row is then written on the master through a WCF call to AddToFilter
                // at server.GetURI.
                Guid cacheMachineUid = ru.GetMachineUid(machineName, (DBContext)dbContext);

                WCFConnectionCache.Invoke<IReplicationUtilities>(delegate(IReplicationUtilities service)
                {
                    // The patient goes in as a Person row with the install date as its sync date
                    // and an anchor of -1.
                    service.AddToFilter(server.PrmDatabase, machineName, cacheMachineUid, "Person", patientUid, ru.FirstInstallDate, expiredDate, -1);
                }
                , server.GetURI
                , (IDataStoreProfiler)null
                , null
                , null
                , true
                );
            }
        }

        /// <summary>
        /// Returns the XML scalar the procedure gives for this cache machine; a non-string result,
        /// including null or DBNull, returns null.
        /// </summary>
        public string GetPatients(IDBContext dbContext, string machineName, Guid cacheMachineUid)
        {
            string xml = string.Empty;
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "GetPatients", dbContext, machineName, null), true))
            {
                using (ObjectContext oc = dbContext.GetObjectContext(this.GetType().ToString()))
                {
                    DbObjectContextCommand cmd = new DbObjectContextCommand("Replication_GetPatients");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Timeout = 1800;
                    cmd.AddParameter("@cacheMachineUid", cacheMachineUid);
                    xml = oc.ExecuteScalar(cmd) as string;

                }
            }

            return xml;
        }

        public void DeletePatientFromFilter(IDBContext dbContext, string machineName, Guid cacheMachineUid, Guid patientUid, DateTime purgeDate, long purgeSyncReceivedAnchor)
        {
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "DeletePatientFromFilter", dbContext, machineName, null), true))
            {
                using (ObjectContext oc = dbContext.GetObjectContext(this.GetType().ToString()))
                {
                    DbObjectContextCommand cmd = new DbObjectContextCommand("Replication_DeletePatientFromFilter");
                    cmd.Timeout = 1800;
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.AddParameter("@cacheMachineUid", cacheMachineUid);
                    cmd.AddParameter("@patientUid", patientUid);
                    // The purge date is sent as text in the custom year-month-day T
                    // hour:minute:second.millisecond pattern, keeping millisecond precision,
                    // instead of as a DateTime parameter.
                    cmd.AddParameter("@PurgeDate", purgeDate.ToString("yyyy-MM-ddTHH:mm:ss.fff"));
                    cmd.AddParameter("@LastPurgeSyncReceivedAnchor", purgeSyncReceivedAnchor);

                    oc.ExecuteNonQuery(cmd);
                }
            }
        }

        /// <summary>
        /// Sends the replicated tables XML as the rule configuration and returns the procedure's
        /// boolean verdict. A non-bool or null scalar counts as false. A true verdict also enables
        /// SQL change tracking on this database before returning.
        /// </summary>
        public bool ValidateSTSCacheMachineConfig(IDBContext dbContext, string machineName, Guid cacheMachineUid)
        {
            bool result = false;
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "ValidateSTSCacheMachineConfig", dbContext, machineName, null), true))
            {
                using (ObjectContext oc = dbContext.GetObjectContext(this.GetType().ToString()))
                {
                    DbObjectContextCommand cmd = new DbObjectContextCommand("Replication_ValidateSTSCacheMachineConfig");
                    cmd.Timeout = 1800;
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.AddParameter("@cacheMachineUid", cacheMachineUid);
                    cmd.AddParameter("@ruleConfigXml", ReplicatedTablesXml(dbContext).OuterXml);
                    object o = oc.ExecuteScalar(cmd);
                    if (o != null && o is bool)
                    {
                        result = (bool)o;

                        if (result)
                        {
                            ReplicationMigration.EnableSqlChangeTracking((DBContext)dbContext, true, false, null, null);
                        }
                    }
                }
            }
            return result;
        }
    }
}
