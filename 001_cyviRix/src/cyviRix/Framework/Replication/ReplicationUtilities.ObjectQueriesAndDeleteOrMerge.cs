/*
 * Gives the replication service its database-side work for one cache machine: it reads and stamps
 * replication settings, loads or deletes migration and merge XML, builds XML queries for requested
 * objects, and applies merge, delete and purge batches sent as XML. Each public method runs inside
 * a TaskManagerUsing scope named after itself and opens its own ObjectContext from the supplied
 * IDBContext, so each call works in a context of its own. The XML-driven apply, purge and
 * retrieval methods accept input only when it begins with <root> and otherwise return at once.
 * ApplyDeleteOrMerge applies merges before deletes and retries reference-constraint delete
 * failures in shrinking rounds. It and PurgeObject collect non-fatal per-item failures and throw
 * one ReplicationCommitException after all items have been tried.
 */
#region
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Net;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Service;
using cyviRix.Framework.Util;
using Neo.Core;
using Neo.Core.Util;
using Neo.Database;
using log4net;
using ApplicationServer.Interfaces;
using cyviRix.FrameworkBO.Replication;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject.Replication;
#endregion

namespace cyviRix.Framework.Replication
{
    public partial class ReplicationUtilities : IReplicationUtilities, IDisposable
    {
        /// <summary>
        /// Runs the Replication_DeleteSTSReconfigInfo stored procedure for one cache machine;
        /// machineName only labels the task scope, and cacheMachineUid is the only value sent to
        /// the database.
        /// </summary>
        public void DeleteSTSReconfigInfo(IDBContext dbContext, string machineName, Guid cacheMachineUid)
        {
            // Each method here opens the same two scopes in this order, the task scope first and
            // then an ObjectContext from the supplied IDBContext, so the context is disposed
            // before the task scope ends.
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "DeleteSTSReconfigInfo", dbContext, machineName), true))
            {
                using (ObjectContext workerObjectContext = dbContext.GetObjectContext(this.GetType().ToString(), true))
                {
                    DbObjectContextCommand deleteSTSReconfigInfoCmd = null;
                    try
                    {
                        deleteSTSReconfigInfoCmd = new DbObjectContextCommand("Replication_DeleteSTSReconfigInfo");
                        // The 1800 timeout matches the other stored-procedure calls in this class,
                        // giving each long-running replication procedure the same allowance.
                        deleteSTSReconfigInfoCmd.Timeout = 1800;
                        deleteSTSReconfigInfoCmd.CommandType = CommandType.StoredProcedure;
                        deleteSTSReconfigInfoCmd.AddParameter("@cacheMachineUid", cacheMachineUid);

                        workerObjectContext.ExecuteNonQuery(deleteSTSReconfigInfoCmd);
                    }
                    finally
                    {
                        deleteSTSReconfigInfoCmd = null;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the Replication.GlobalReplicationComplete setting row for this cache machine and
        /// returns its BoolValue; a missing row or a NULL BoolValue yields false. A row whose
        /// GuidValue is still NULL is stamped with cacheMachineUid and saved before the value is
        /// returned.
        /// </summary>
        public bool IsGlobalReplicationComplete(IDBContext dbContext, string machineName, Guid cacheMachineUid)
        {
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "IsGlobalReplicationComplete", dbContext, machineName), true))
            {
                using (ObjectContext workerObjectContext = dbContext.GetObjectContext(this.GetType().ToString(), true))
                {
                    // ReplicationSettings is handed to ObjectContextUnloadType for the lifetime of
                    // this block, which encloses both the fetch and the save below.
                    using (new ObjectContextUnloadType(workerObjectContext, new Type[] { typeof(ReplicationSettings) }))
                    {
                        ReplicationSettings rs = workerObjectContext.FetchObjectGraph<ReplicationSettings>("Replication_LoadReplicationSettings",
                            "@WhatSettings", "Replication.GlobalReplicationComplete", "@guidValue", cacheMachineUid);

                        // IsDBNullValue is checked before BoolValue is read, so a stored NULL
                        // falls through to the false result at the end of the method.
                        if (rs != null && !rs.IsDBNullValue("BoolValue"))
                        {
                            // Stamping happens only when GuidValue is NULL; a row that already
                            // carries a GUID is returned unchanged and nothing is saved.
                            if (rs.IsDBNullValue("GuidValue"))
                            {
                                rs.GuidValue = cacheMachineUid;
                                workerObjectContext.SaveChanges(true);
                            }
                            return rs.BoolValue;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same pattern as IsGlobalReplicationComplete but for the Replication.IsCacheServer
        /// setting: returns the row's BoolValue, false when the row or its BoolValue is missing,
        /// and stamps a NULL GuidValue with cacheMachineUid before returning.
        /// </summary>
        public bool IsCacheServer(IDBContext dbContext, string machineName, Guid cacheMachineUid)
        {
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "IsCacheServer", dbContext, machineName), true))
            {
                using (ObjectContext workerObjectContext = dbContext.GetObjectContext(this.GetType().ToString(), true))
                {
                    using (new ObjectContextUnloadType(workerObjectContext, new Type[] { typeof(ReplicationSettings) }))
                    {
                        ReplicationSettings rs = workerObjectContext.FetchObjectGraph<ReplicationSettings>("Replication_LoadReplicationSettings",
                            "@WhatSettings", "Replication.IsCacheServer", "@guidValue", cacheMachineUid);

                        if (rs != null && !rs.IsDBNullValue("BoolValue"))
                        {
                            // As above, the save runs only for a row with no GUID yet, so repeated
                            // calls on a stamped row do not write.
                            if (rs.IsDBNullValue("GuidValue"))
                            {
                                rs.GuidValue = cacheMachineUid;
                                workerObjectContext.SaveChanges(true);
                            }
                            return rs.BoolValue;
                        }

                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Asks Replication_HasSTSReconfigInfo for a scalar and returns it only when it comes back
        /// as a boxed bool; null, DBNull or any other type (an int 1, for example) leaves the
        /// default false.
        /// </summary>
        public bool HasSTSReconfigInfo(IDBContext dbContext, string machineName, Guid cacheMachineUid)
        {
            bool returnValue = false;
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "HasSTSReconfigInfo", dbContext, machineName), true))
            {
                using (ObjectContext workerObjectContext = dbContext.GetObjectContext(this.GetType().ToString(), true))
                {
                    DbObjectContextCommand hasSTSReconfigInfoCmd = null;
                    try
                    {
                        hasSTSReconfigInfoCmd = new DbObjectContextCommand("Replication_HasSTSReconfigInfo");
                        hasSTSReconfigInfoCmd.CommandType = CommandType.StoredProcedure;
                        hasSTSReconfigInfoCmd.Timeout = 1800;
                        hasSTSReconfigInfoCmd.AddParameter("@cacheMachineUid", cacheMachineUid);
                        object result = workerObjectContext.ExecuteScalar(hasSTSReconfigInfoCmd);
                        if (result != null && result is bool)
                        {
                            returnValue = (bool)result;
                        }
                    }
                    finally
                    {
                        hasSTSReconfigInfoCmd = null;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the merge-item XML that Replication_LoadMergeItemXML produces for one table and
        /// object; because of the as cast, a null or non-string scalar replaces the empty-string
        /// default with null.
        /// </summary>
        public string LoadMergeItemXml(IDBContext dbContext, string machineName, Guid cacheMachineUid, string tableName, object objectValue)
        {
            string returnXml = string.Empty;

            using (new TaskManagerUsing(new TaskBase(this.GetType(), "LoadMergeItemXml", dbContext, machineName), true))
            {
                using (ObjectContext workerObjectContext = dbContext.GetObjectContext(this.GetType().ToString(), true))
                {
                    DbObjectContextCommand loadMergeItemCmd = null;
                    try
                    {
                        loadMergeItemCmd = new DbObjectContextCommand("Replication_LoadMergeItemXML");
                        loadMergeItemCmd.CommandType = CommandType.StoredProcedure;
                        loadMergeItemCmd.Timeout = 1800;
                        loadMergeItemCmd.AddParameter("@cacheMachineUid", cacheMachineUid);
                        // An empty or null table name is sent as DBNull, so the procedure receives
                        // SQL NULL rather than an empty string.
                        loadMergeItemCmd.AddParameter("@tableName", (string.IsNullOrEmpty(tableName) ? DBNull.Value : (object)tableName));
                        // Taken together the two clauses pass objectValue through whenever it is
                        // not null and send DBNull only for null; a Guid passes unchanged, and a
                        // null object becomes DBNull.
                        loadMergeItemCmd.AddParameter("@objectUid", ((objectValue != null && objectValue.Equals(Guid.Empty) == false) || (objectValue != null && !DBNull.Value.Equals(objectValue)) ? objectValue : DBNull.Value));

                        returnXml = workerObjectContext.ExecuteScalar(loadMergeItemCmd) as string;
                    }
                    finally
                    {
                        loadMergeItemCmd = null;
                    }
                }
            }
            return returnXml;
        }

        /// <summary>
        /// Fetches the migration XML stored for a cache machine as a single scalar; as with the
        /// other loaders, a non-string result such as DBNull turns the empty-string default into
        /// null.
        /// </summary>
        public string LoadMigrationXml(IDBContext dbContext, string machineName, Guid cacheMachineUid)
        {
            string returnXml = string.Empty;

            using (new TaskManagerUsing(new TaskBase(this.GetType(), "LoadMigrationXml", dbContext, machineName), true))
            {
                using (ObjectContext workerObjectContext = dbContext.GetObjectContext(this.GetType().ToString(), true))
                {
                    DbObjectContextCommand loadMigrationCmd = null;
                    try
                    {
                        loadMigrationCmd = new DbObjectContextCommand("Replication_LoadMigrationXML");
                        loadMigrationCmd.CommandType = CommandType.StoredProcedure;
                        loadMigrationCmd.Timeout = 1800;
                        loadMigrationCmd.AddParameter("@cacheMachineUid", cacheMachineUid);

                        returnXml = workerObjectContext.ExecuteScalar(loadMigrationCmd) as string;
                    }
                    finally
                    {
                        loadMigrationCmd = null;
                    }
                }
            }
            return returnXml;
        }

        /// <summary>
        /// Removes the migration XML through Replication_DeleteMigrationXML, keyed by the same
        /// cacheMachineUid parameter that LoadMigrationXml sends.
        /// </summary>
        public void DeleteMigrationXml(IDBContext dbContext, string machineName, Guid cacheMachineUid)
        {
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "DeleteMigrationXml", dbContext, machineName), true))
            {
                using (ObjectContext workerObjectContext = dbContext.GetObjectContext(this.GetType().ToString(), true))
                {
                    DbObjectContextCommand deleteMigrationCmd = null;
                    try
                    {
                        deleteMigrationCmd = new DbObjectContextCommand("Replication_DeleteMigrationXML");
                        deleteMigrationCmd.CommandType = CommandType.StoredProcedure;
                        deleteMigrationCmd.Timeout = 1800;
                        deleteMigrationCmd.AddParameter("@cacheMachineUid", cacheMachineUid);

                        workerObjectContext.ExecuteNonQuery(deleteMigrationCmd);
                    }
                    finally
                    {
                        deleteMigrationCmd = null;
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to ReplicationMigration.IsReplicatedDB; the cast requires the passed
        /// IDBContext to be a DBContext, otherwise an InvalidCastException is thrown.
        /// </summary>
        public bool IsReplicatedDB(IDBContext dbContext, string machineName)
        {
            bool isReplicatedDB = false;

            using (new TaskManagerUsing(new TaskBase(this.GetType(), "IsReplicatedDB", dbContext, machineName), true))
            {
                isReplicatedDB = ReplicationMigration.IsReplicatedDB((DBContext)dbContext);
            }

            return isReplicatedDB;
        }

        /// <summary>
        /// Applies one XML batch of merge and delete instructions: merges first, then deletes, then
        /// retries of reference-constraint delete failures. Merge items that succeed have their
        /// queue uid added to deletedQueueItems through AddItem, and the same list goes to
        /// ApplyDeleteItem. Known non-fatal failures are grouped by exception text; any that remain
        /// fill failedToCommitXML and end in ReplicationCommitException.
        /// </summary>
        public void ApplyDeleteOrMerge(IDBContext dbContext, string machineName, Guid cacheMachineUid,
            bool isUpload, string deleteOrMergeXML, List<Guid> deletedQueueItems, out string failedToCommitXML)
        {
            // Set first so the out parameter is empty on every early return, including empty input
            // or input not starting with <root>.
            failedToCommitXML = string.Empty;

            using (new TaskManagerUsing(new TaskBase(this.GetType(), "ApplyDeleteOrMerge", dbContext, machineName), true))
            {
                // Input must begin exactly with <root>; leading whitespace or an XML declaration
                // turns the whole batch into a silent no-op.
                if (string.IsNullOrEmpty(deleteOrMergeXML) || !deleteOrMergeXML.StartsWith("<root>")) return;

                ILog logger = Logging.MyAppLogger;
                // The whole incoming XML is logged with server and database before parsing, so a
                // batch that later fails to parse still appears in the log.
                Logging.LogMessage(logger, string.Format("Apply delete or merge command to {0}:{1}, XML :{2}", dbContext.Server, dbContext.Database, deleteOrMergeXML));

                XmlDocument xmlDocument = new XmlDocument();
                List<XmlElement> items;

                formatting myFrm = new formatting();
                PRMReplicationUtil prmReplicationUtil = PRMReplicationUtil.Instance(dbContext);

                List<ExceptionInfo> exceptionInfoList = new List<ExceptionInfo>();

                try
                {
                    // Loaded before the batch is parsed, so if loading the configuration throws,
                    // no item is applied.
                    XmlDocument configXml = ReplicationRuleConfig.GetConfigXmlWithEntityMapValidation();

                    // Malformed XML makes LoadXml throw, and nothing here catches it, so the call
                    // fails before any item is applied.
                    xmlDocument.LoadXml(deleteOrMergeXML);
                    // Only object elements nested in MergeItem are merged here; DeleteItem objects
                    // in the same document are gathered separately afterwards.
                    items = xmlDocument.SelectNodes("root/MergeItem/object").OfType<XmlElement>().ToList();
                    if (items != null && items.Count() > 0)
                    {
                        foreach (XmlElement mergeElement in items)
                        {
                            Guid queueItemUid;
                            // Each GUID attribute that is missing or malformed falls back to
                            // Guid.Empty rather than failing the item, so an item without
                            // ReplicationQueueUid is still applied and Guid.Empty is what AddItem
                            // receives.
                            if (!myFrm.TryParse(mergeElement.GetAttribute("ReplicationQueueUid"), out queueItemUid))
                            {
                                queueItemUid = Guid.Empty;
                            }
                            string tableName = mergeElement.GetAttribute("tableName");
                            Guid oldUid;
                            if (!myFrm.TryParse(mergeElement.GetAttribute("ObjectUid"), out oldUid))
                            {
                                oldUid = Guid.Empty;
                            }
                            string oldName = mergeElement.GetAttribute("MergeOriginalName");
                            Guid newUid;
                            if (!myFrm.TryParse(mergeElement.GetAttribute("MergeNewObjectUid"), out newUid))
                            {
                                newUid = Guid.Empty;
                            }
                            string newName = mergeElement.GetAttribute("MergeNewName");

                            try
                            {
                                // AddItem runs only after ApplyMergeItem returns, so a failed
                                // merge never puts its queue uid into deletedQueueItems.
                                ApplyMergeItem(dbContext, machineName, cacheMachineUid, tableName, oldUid, oldName, newUid, newName);
                                AddItem(deletedQueueItems, queueItemUid);
                            }
                            catch (Exception ex)
                            {
                                // Fatal exceptions escape at once and abandon the rest of the
                                // batch, deletes included; the finally block still runs.
                                if (ReplicationExceptionUtil.IsFatalException(ex)) throw;

                                // Retryable, FK/unique-index and reference-constraint failures are
                                // recorded and the loop moves on; any other non-fatal exception is
                                // only logged, so that item is missing from both the success list
                                // and the failure report.
                                if (ReplicationExceptionUtil.IsRetryableException(ex)
                                    || ReplicationExceptionUtil.IsFK_UniqueIndexException(ex)
                                    || ReplicationExceptionUtil.IsReferenceConstraintException(ex))
                                {
                                    // Failures are grouped by the full ToString text of the
                                    // exception, message and stack trace included; two items share
                                    // an ExceptionInfo only when that text matches exactly, and
                                    // the second item's XML is then appended to the first's
                                    // FailedToCommitItems.
                                    var currentException = exceptionInfoList.Find(s => s.FaultException.ToString().Equals(ex.ToString()));
                                    if (currentException == null)
                                    {
                                        currentException = new ExceptionInfo(ex, mergeElement.OuterXml);
                                        exceptionInfoList.Add(currentException);
                                    }
                                    else
                                    {
                                        // Prevent duplicate items
                                        if (!currentException.FailedToCommitItems.Exists(s => s.Equals(mergeElement.OuterXml)))
                                        {
                                            currentException.FailedToCommitItems.Add(mergeElement.OuterXml);
                                        }
                                    }
                                    // continue skips the logging below, since recorded failures
                                    // are reported together at the end.
                                    continue;
                                }
                                Logging.LogError(logger, string.Format("Error occurs in {0}", this.GetType().ToString()), ex);
                            }
                        }
                    }

                    items = xmlDocument.SelectNodes("root/DeleteItem/object").OfType<XmlElement>().ToList();
                    // Delete items go to ApplyDeleteItem with the same deletedQueueItems and
                    // exceptionInfoList, so delete failures join the merge failures already
                    // recorded.
                    ApplyDeleteItem(dbContext, machineName, cacheMachineUid, isUpload, prmReplicationUtil, myFrm, items, deletedQueueItems, exceptionInfoList, logger);

                    // Deletes that failed on reference constraints are retried in rounds. The loop
                    // stops on any fatal or non-reference-constraint failure, when no retry
                    // candidates remain, or when the retry count does not drop below the previous
                    // round's count.
                    if (exceptionInfoList.Count() > 0)
                    {
                        // Holds the count of elements gathered for the current retry round;
                        // lastFailedCount keeps the previous round's and starts at zero, so the
                        // first round is never cut short by the comparison below.
                        int sameFailedCount = 0;
                        int lastFailedCount = 0;
                        do
                        {
                            // Exception:Reference Constraint error in Caching Server
                            if (exceptionInfoList.Any(s => ReplicationExceptionUtil.IsFatalException(s.FaultException) || !ReplicationExceptionUtil.IsReferenceConstraintException(s.FaultException)))
                            {
                                break;
                            }

                            List<XmlElement> NewitemsNode = new List<XmlElement>();
                            // Both arguments are passed by ref, so GetRetryDeleteElements fills
                            // NewitemsNode with the elements to try again and may change or
                            // replace exceptionInfoList; the loop condition re-reads it, including
                            // a check for null.
                            sameFailedCount = ReplicationExceptionUtil.GetRetryDeleteElements((DBContext)dbContext, prmReplicationUtil, ref exceptionInfoList, ref NewitemsNode);

                            // Worked example: if round one yields 5 items and round two also
                            // yields 5, then 5 >= 5 and the loop stops, so it cannot spin on the
                            // same set of failures.
                            if (sameFailedCount <= 0 || (lastFailedCount > 0 && sameFailedCount >= lastFailedCount))
                            {
                                // If there is not any item to be deleted or the items count has not been decreased then loop would be exited.
                                break;
                            }

                            // Retried deletes feed their own failures back into exceptionInfoList
                            // for the next round's checks.
                            ApplyDeleteItem(dbContext, machineName, cacheMachineUid, isUpload, prmReplicationUtil, myFrm, NewitemsNode, deletedQueueItems, exceptionInfoList, logger);
                            lastFailedCount = sameFailedCount;
                        } while (exceptionInfoList != null && exceptionInfoList.Count() > 0);
                    }

                    // Failures that survive merging, deleting and retrying end the call with an
                    // exception after LogCommitException has written the failed items into
                    // failedToCommitXML; an out parameter is passed by reference, so the caller's
                    // variable holds that XML even though the method throws.
                    if (exceptionInfoList.Count() > 0)
                    {
                        string exceptionMsg = ReplicationExceptionUtil.LogCommitException((DBContext)dbContext, prmReplicationUtil, exceptionInfoList, ref failedToCommitXML);
                        Logging.LogError(logger, exceptionMsg);

                        throw new ReplicationCommitException(exceptionMsg);
                    }
                }
                finally
                {
                    xmlDocument = null;
                    items = null;
                    myFrm = null;
                    exceptionInfoList = null;
                }
            }
        }

        /// <summary>
        /// Builds a query for one table and column through BuildReferencedKeyValue_QRY and runs it
        /// as command text with one parameter named after the column; null or empty query text
        /// skips the database and returns the empty string.
        /// </summary>
        public string GetReferencedKeyValue(IDBContext dbContext, string machineName, Guid cacheMachineUid, string tableName, string columnName,
            object objectValue, long lastSyncReceivedAnchor)
        {
            string returnXml = string.Empty;

            using (new TaskManagerUsing(new TaskBase(this.GetType(), "GetReferencedKeyValue", dbContext, machineName), true))
            {

                var commandText = BuildReferencedKeyValue_QRY(dbContext, tableName, columnName, objectValue, lastSyncReceivedAnchor);

                if (!string.IsNullOrEmpty(commandText))
                {
                    using (ObjectContext workerObjectContext = dbContext.GetObjectContext(this.GetType().ToString(), true))
                    {
                        DbObjectContextCommand command = null;
                        try
                        {
                            command = new DbObjectContextCommand(commandText);
                            command.Timeout = 1800;
                            // The parameter name comes from the column, so the built query must
                            // use it: for columnName PatientUid the value is bound as @PatientUid.
                            command.AddParameter(string.Format("@{0}", columnName), objectValue);

                            // A null or non-string scalar makes returnXml null rather than empty.
                            returnXml = workerObjectContext.ExecuteScalar(command) as string;
                        }
                        finally
                        {
                            command = null;
                        }
                    }
                }
            }
            return returnXml;
        }

        /// <summary>
        /// Turns a root/object list into one SQL batch: objects are grouped by tableName, each
        /// group adds a query fragment and an XML parameter holding its objects, and a closing
        /// fragment combines the results, which come back as one scalar wrapped in a new
        /// &lt;root&gt;.
        /// </summary>
        public string GetObjectXML(IDBContext dbContext, string machineName, Guid cacheMachineUid, string objectToRetrieveXML)
        {
            string returnXml = string.Empty;

            using (new TaskManagerUsing(new TaskBase(this.GetType(), "GetObjectXML", dbContext, machineName), true))
            {
                if (string.IsNullOrEmpty(objectToRetrieveXML) || !objectToRetrieveXML.StartsWith("<root>"))
                {
                    return returnXml;
                }

                XmlDocument xmlDocument = new XmlDocument();
                List<IDataParameter> commandParameters = new List<IDataParameter>();
                try
                {
                    xmlDocument.LoadXml(objectToRetrieveXML);
                    List<XmlElement> items = xmlDocument.SelectNodes("root/object").OfType<XmlElement>().ToList();

                    string commandText = string.Empty;
                    // isFirst starts true only when there are objects, so the header fragment from
                    // BuildObjectTBLXML_QRY is added once, using the first group's table and key;
                    // an empty list leaves commandText empty and skips the database call.
                    bool isFirst = items.Count() > 0;

                    // Grouping keeps the order in which table names first appear: objects of
                    // tables A, B, A give group A with two objects then group B, and parameters
                    // @A_XML and @B_XML.
                    var itemsByTableName = items.GroupBy(s => s.GetAttribute("tableName")).ToList();
                    foreach (var itemsOfTable in itemsByTableName)
                    {
                        string tableName = itemsOfTable.Key;
                        string dbName = ReplicationConfigUtil.GetDBForTable(dbContext.Database, tableName);
                        // Only the first primary key column is used, both for the header and for
                        // each per-table fragment; GetPrimaryKeyColumns must return at least one
                        // column or the indexing throws.
                        string primaryKeyName = ReplicationConfigUtil.GetPrimaryKeyColumns(tableName)[0];

                        if (isFirst)
                        {
                            commandText = BuildObjectTBLXML_QRY(tableName, primaryKeyName);
                            isFirst = false;
                        }
                        commandText += BuildObjectXML_QRY(dbName, tableName, primaryKeyName, primaryKeyName);

                        // Each object's outer XML is tab-indented and ended with CRLF; Aggregate
                        // without a seed needs a non-empty sequence, which every group from
                        // GroupBy is.
                        string argumentObjectXML = itemsOfTable.Select(s => "\t\t" + s.OuterXml + "\r\n").Aggregate((current, next) => current + next);

                        SqlParameter parameter = new SqlParameter();
                        parameter.ParameterName = string.Format("@{0}_XML", tableName);
                        parameter.SqlDbType = SqlDbType.Xml;
                        // The parameter text is also assigned to returnXml here; the query result
                        // below replaces it once the batch runs.
                        parameter.Value = returnXml = string.Format("<root>\r\n{0}</root>", argumentObjectXML);

                        commandParameters.Add(parameter);
                    }

                    if (!string.IsNullOrEmpty(commandText))
                    {
                        // BuildObjectResultXML_QRY closes the batch after all per-table fragments,
                        // and every collected parameter is attached to the one command.
                        commandText += BuildObjectResultXML_QRY();
                        using (ObjectContext workerObjectContext = dbContext.GetObjectContext(this.GetType().ToString(), true))
                        {
                            DbObjectContextCommand command = null;
                            try
                            {
                                command = new DbObjectContextCommand(commandText);
                                command.Timeout = 1800;
                                command.Parameters.AddRange(commandParameters);

                                returnXml = workerObjectContext.ExecuteScalar(command) as string;

                                // The scalar is wrapped in a new <root> only when it is non-empty;
                                // a null or empty result is returned as it came back.
                                if (!string.IsNullOrEmpty(returnXml))
                                    returnXml = string.Format("<root>\r\n{0}</root>", returnXml);
                            }
                            finally
                            {
                                command = null;
                            }
                        }
                    }
                }
                finally
                {
                    xmlDocument = null;
                    if (commandParameters != null)
                    {
                        commandParameters.Clear();
                        commandParameters = null;
                    }
                }
            }
            return returnXml;
        }

        /// <summary>
        /// Runs one query per root/table element, each built by the BuildObjectXML_QRY overload
        /// that reads the table element, in a fresh ObjectContext; a null command skips that table.
        /// Non-empty results are tab-indented, joined with CRLF and wrapped in one &lt;root&gt;,
        /// and if no table yields XML the empty string is returned.
        /// </summary>
        public string GetObjectByFilterXML(IDBContext dbContext, string machineName, Guid cacheMachineUid, string objectToRetrieveXML)
        {
            string returnXml = string.Empty;
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "GetObjectByFilterXML", dbContext, machineName), true))
            {
                if (string.IsNullOrEmpty(objectToRetrieveXML) || !objectToRetrieveXML.StartsWith("<root>"))
                {
                    return returnXml;
                }

                PRMReplicationUtil prmReplicationUtil = PRMReplicationUtil.Instance(dbContext);
                formatting myFrm = new formatting();

                XmlDocument xmlDocument = new XmlDocument();
                try
                {
                    xmlDocument.LoadXml(objectToRetrieveXML);
                    List<XmlElement> tablesNode = xmlDocument.SelectNodes("root/table").OfType<XmlElement>().ToList();

                    foreach (XmlElement tableNode in tablesNode)
                    {
                        using (ObjectContext workerObjectContext = dbContext.GetObjectContext(this.GetType().ToString(), true))
                        {
                            DbObjectContextCommand command = null;
                            try
                            {
                                command = BuildObjectXML_QRY(dbContext, prmReplicationUtil, tableNode);
                                if (command != null)
                                {
                                    // Tables are queried one at a time, so an exception in one
                                    // table's query propagates and discards the XML already
                                    // gathered from earlier tables.
                                    string xml = workerObjectContext.ExecuteScalar(command) as string;
                                    if (!string.IsNullOrEmpty(xml))
                                    {
                                        returnXml += "\t" + xml + "\r\n";
                                    }
                                }
                            }
                            finally
                            {
                                command = null;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(returnXml))
                        returnXml = string.Format("<root>\r\n{0}</root>", returnXml);
                }
                finally
                {
                    xmlDocument = null;
                    prmReplicationUtil = null;
                    myFrm = null;
                }
            }
            return returnXml;
        }

        public string GetCacheMachineReferenced(IDBContext dbContext, string machineName, Guid cacheMachineUid, string objectToRetrieveXML)
        {
            string returnXml = string.Empty;

            using (new TaskManagerUsing(new TaskBase(this.GetType(), "GetCacheMachineReferenced", dbContext, machineName), true))
            {
                using (ObjectContext workerObjectContext = dbContext.GetObjectContext(this.GetType().ToString(), true))
                {
                    DbObjectContextCommand listCacheMachineReferencedCmd = null;
                    try
                    {
                        listCacheMachineReferencedCmd = new DbObjectContextCommand("Replication_GetListCacheMachineReferenced");
                        listCacheMachineReferencedCmd.CommandType = CommandType.StoredProcedure;
                        listCacheMachineReferencedCmd.Timeout = 1800;
                        listCacheMachineReferencedCmd.AddParameter("@deleteXML", objectToRetrieveXML);

                        returnXml = workerObjectContext.ExecuteScalar(listCacheMachineReferencedCmd) as string;
                    }
                    finally
                    {
                        listCacheMachineReferencedCmd = null;
                    }
                }
            }
            return returnXml;
        }

        /// <summary>
        /// Delegates to ReplicationMigration.EnableSqlChangeTracking with the onCacheMachine flag;
        /// the IDBContext must be a DBContext for the cast to succeed.
        /// </summary>
        public void EnableSqlChangeTracking(IDBContext dbContext, string machineName, bool onCacheMachine)
        {
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "EnableSqlChangeTracking", dbContext, machineName), true))
            {
                ReplicationMigration.EnableSqlChangeTracking((DBContext)dbContext, onCacheMachine);
            }
        }

        /// <summary>
        /// Purges each listed object by running the commands RowToDelete gathers for it, one object
        /// at a time, each object's commands through one ObjectContext. A failure on one object is
        /// logged and recorded without stopping the others, and after every object has been tried
        /// the distinct failures are thrown together as one ReplicationCommitException.
        /// </summary>
        public void PurgeObject(IDBContext dbContext, string machineName, Guid cacheMachineUid, string objectToPurgeXML)
        {
            using (new TaskManagerUsing(new TaskBase(this.GetType(), "PurgeObject", dbContext, machineName), true))
            {
                if (string.IsNullOrEmpty(objectToPurgeXML) || !objectToPurgeXML.StartsWith("<root>")) return;

                ILog logger = Logging.MyAppLogger;

                formatting myFrm = new formatting();
                PRMReplicationUtil prmReplicationUtil = PRMReplicationUtil.Instance(dbContext);

                XmlDocument xmlDocument = new XmlDocument();
                List<XmlElement> items = null;

                List<Exception> exceptions = new List<Exception>();

                // Captured once before the loop, so every Patient or Person purged in this call is
                // stamped with the same UTC time.
                DateTime purgeDate = DateTime.UtcNow;

                try
                {
                    if (!string.IsNullOrEmpty(objectToPurgeXML) && objectToPurgeXML.StartsWith("<root>"))
                    {
                        xmlDocument.LoadXml(objectToPurgeXML);
                        items = xmlDocument.SelectNodes("root/object").OfType<XmlElement>().ToList();
                    }

                    // No object elements means nothing to purge; the finally block still clears
                    // the locals.
                    if (items == null || items.Count() <= 0) return;

                    foreach (XmlElement itemElement in items)
                    {
                        List<IDataStoreCommand> batchCommands = null;

                        // Read before the try so the catch block can name the table in its log
                        // message; uid starts as Guid.Empty for the same reason.
                        string tableName = itemElement.GetAttribute("tableName");
                        Guid uid = Guid.Empty;
                        try
                        {
                            tableName = itemElement.GetAttribute("tableName");
                            if (!myFrm.TryParse(itemElement.GetAttribute("ObjectUid"), out uid))
                            {
                                uid = Guid.Empty;
                            }

                            // Objects without a table name, or with a missing or malformed
                            // ObjectUid, are skipped silently and are not reported as failures.
                            if (string.IsNullOrEmpty(tableName) || uid.Equals(Guid.Empty))
                            {
                                continue;
                            }

                            DateTime lastSyncDate = DateTime.UtcNow;
                            long lastSyncReceivedAnchor;
                            if (!DateTime.TryParse(itemElement.GetAttribute("LastSyncDate"), out lastSyncDate))
                            {
                                lastSyncDate = DateTime.UtcNow;
                            }
                            if (!long.TryParse(itemElement.GetAttribute("LastSyncReceivedAnchor"), out lastSyncReceivedAnchor))
                            {
                                // A missing or non-numeric LastSyncReceivedAnchor becomes -1,
                                // which is passed to RowToDelete and, for Patient or Person, to
                                // the anchor update.
                                lastSyncReceivedAnchor = -1;
                            }
                            Logging.LogMessage(logger, string.Format("Purge table={0}, uid={1}.", tableName, uid));

                            batchCommands = new List<IDataStoreCommand>();
                            // The commands are gathered over a separate SqlConnection opened from
                            // the context's connect string, and it is closed before any of them
                            // run, so gathering and executing use different connections.
                            using (SqlConnection conn = new SqlConnection(dbContext.ConnectString))
                            {
                                conn.Open();
                                RowToDelete(conn, tableName, uid, lastSyncReceivedAnchor, prmReplicationUtil, batchCommands, logger);
                            }

                            // An object for which RowToDelete produced no commands is skipped, and
                            // the Patient/Person procedure below is not run for it either.
                            if (batchCommands.Count <= 0) continue;

                            string replicationIOHandlerStr = string.Format("Purge {0}, {1}", tableName, uid);

                            Logging.LogMessage(logger, replicationIOHandlerStr);

                            // The same faultedHandler is registered for both events of the WCF
                            // operation context around the database work.
                            using (new WCFChannelOperationContext(new EventHandler(faultedHandler),
                                new EventHandler(faultedHandler)))
                            {
                                using (ObjectContext workerObjectContext = dbContext.GetObjectContext(this.GetType().ToString() + "::" + replicationIOHandlerStr, true))
                                {
                                    // Table names are compared case-sensitively, so "patient" or
                                    // "PERSON" would not add the filter procedure.
                                    if (tableName.Equals("Patient") || tableName.Equals("Person"))
                                    {
                                        // Update Patient.LastPurgeSyncReceivedAnchor(in a transaction) after Patient deleted.
                                        DbObjectContextCommand command = new DbObjectContextCommand("Replication_DeletePatientFromFilter");
                                        command.Timeout = 1800;
                                        command.CommandType = CommandType.StoredProcedure;
                                        command.AddParameter("@cacheMachineUid", cacheMachineUid);
                                        command.AddParameter("@patientUid", uid);
                                        // The purge date is sent as text in an ISO-like form with
                                        // milliseconds and no time-zone suffix; the value is UTC
                                        // because purgeDate comes from UtcNow.
                                        command.AddParameter("@PurgeDate", purgeDate.ToString(@"yyyy-MM-ddTHH:mm:ss.fff"));
                                        command.AddParameter("@LastPurgeSyncReceivedAnchor", lastSyncReceivedAnchor);
                                        // Appended after the commands from RowToDelete, so it is
                                        // last in the batch handed to ExecuteNonQuery.
                                        batchCommands.Add(command);
                                    }

                                    workerObjectContext.ExecuteNonQuery(batchCommands.ToArray());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logging.LogError(logger, string.Format("Failed to purge {0}, {1}", tableName, uid), ex);
                            // Each distinct ToString text is kept once, so the same failure text
                            // from several objects appears once in the thrown message, while each
                            // object is still logged separately.
                            if (!exceptions.Any(s => s.ToString().Equals(ex.ToString())))
                            {
                                exceptions.Add(ex);
                            }
                            continue;
                        }
                        finally
                        {
                            if (batchCommands != null)
                            {
                                batchCommands.Clear();
                                batchCommands = null;
                            }
                        }
                    }

                    if (exceptions != null && exceptions.Count() > 0)
                    {
                        // Distinct failures are joined with newlines into one message; objects
                        // that were purged before or after a failure are not undone here.
                        throw new ReplicationCommitException(string.Join(Environment.NewLine, exceptions.Select(s => s.ToString())));
                    }
                }
                finally
                {
                    items = null;
                    xmlDocument = null;
                    prmReplicationUtil = null;
                    logger = null;
                    if (exceptions != null)
                    {
                        exceptions.Clear();
                        exceptions = null;
                    }
                }
            }
        }
    }
}
