/*
 * Gathers replication change sets for a root table or object, reading the cache database for
 * uploads and the master database for downloads. Each public GetChanges sets up shared state
 * through Init (database context, logger, replication utility, sync window, excluded change
 * contexts), skips tables that replication config does not know, resolves the key and select-by
 * columns, then hands off to the upload or download retrieval routine. The recursive GetChanges
 * walks relation lists level by level, merging each level's rows into one result list and letting
 * ProcessResults queue the next relations. Static helpers work out how many rows to fetch per call
 * from an XML document fetched with retries. Init must run before the retrieval methods, because
 * they read the fields it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.Xsl;
using ApplicationServer.Interfaces;
using Framework;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Net;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO;
using cyviRix.FrameworkBO.Replication;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using Neo.Framework;

namespace cyviRix.Framework.Replication
{
    public abstract partial class ReplicationDataRetriever : IReplicationDataRetriever
    {
        /// <summary>
        /// Server pair used by the servers-based entry points and Purge; Init checks it to decide
        /// which PRMReplicationUtil instance to build when none exists yet.
        /// </summary>
        private PRMServerPairContext _servers;
        private PRMServerContext _masterServer;

        /// <summary>
        /// Database the current pass reads from, set by Init; the servers-based GetChanges picks
        /// the cache database for uploads and the master database for downloads.
        /// </summary>
        private IDBContext _dbContext;
        protected log4net.ILog _logger;

        /// <summary>
        /// Replication utility. Init creates it only when it is still null, so the servers-based
        /// entry points assign a fresh servers-bound instance before calling Init to make sure that
        /// instance is kept.
        /// </summary>
        protected PRMReplicationUtil _ru;

        /// <summary>
        /// Root table, root uid, sync flag, last sync date and anchor are written by Init only when
        /// OverrideReplicatedInfo is null or true; otherwise earlier values, such as those set
        /// through the properties, survive.
        /// </summary>
        private string _rootTable;
        private Guid _rootUid;
        private bool _syncInitialized;
        private DateTime? _lastSyncDate;
        /// <summary>
        /// Starts at -1 from the constructor; Purge also passes -1.
        /// </summary>
        private long _lastSyncReceivedAnchor;
        private string _errorMessage;
        private Guid _replicationQueueUid;
        private ReplicationQueueStatus _statusToPostIfFails;
        /// <summary>
        /// Replaced by a new empty dictionary on every Init call, so nothing carries over between
        /// passes.
        /// </summary>
        protected Dictionary<string, List<ReplicationRelation>> _tablesToReplicate;

        private DateTime _expiredDate;
        /// <summary>
        /// Filled by Init only while it is still null, so the cache machine uid added on the first
        /// Init stays in the list for later Init calls on the same instance; it stays null when
        /// RetrieveDataForRetryOnError is true.
        /// </summary>
        protected List<string> _changeContextToExclude;
        protected bool? _retrieveDataForRetryOnError;
        protected DateTime? _processStartDateTime;
        protected long? _processSyncReceivedAnchor;
        /// <summary>
        /// Created empty in the constructor; the property setter stores a copy of the assigned
        /// dictionary, while the getter hands out the live instance.
        /// </summary>
        protected Dictionary<string, long> _processSyncReceivedAnchors;
        protected bool? _overrideReplicatedInfo;
        protected bool? _IsGlobalReplicationDone;

        //replication raw attachment logic
        protected bool? _isNewSyncReceivedAnchor_RawAttachmentInit;
        protected DateTime? _lastSyncDate_RawAttachment;
        protected long? _lastSyncReceivedAnchor_RawAttachment;
        protected long? _newSyncReceivedAnchor_RawAttachment;

        protected XmlDocument _objectDetailDocument;
        protected XmlDocument _maxRowsToRetryDocument;
        protected XmlDocument _forcedRelationshipDocument;
        protected cyviRix.FrameworkBO.Util.formatting _format;
        protected bool _skipCreateConflictMessage;
        protected object _lastCopiedObject;
        protected long? _lastCopiedObjectSyncReceivedAnchor;
        protected DateTime? _lastCopiedObjectModifiedDate;
        protected DateTime? _lastExternalSyncDate;
        protected SqlQueryOptimize? _SqlQueryOptimizeOption;
        protected string _overrideQueryHintXML;

        #region Event

        public EventHandler<ReplicationSyncTableEventArgs> SyncTableEvent;

        #endregion

        #region protected method
        /// <summary>
        /// Each concrete retriever builds the lock XML for the given cache machine and direction
        /// from the collected result list.
        /// </summary>
        protected abstract string LockObjectXML(Guid cacheMachineUid, bool isUpload,
            List<ICacheTableValues> ctvsResults);
        #endregion

        #region constructor
        /// <summary>
        /// Gives every shared field a known start; the anchor begins at -1 and the per-process
        /// anchor dictionary is non-null, while fields not set here, such as _objectDetailDocument,
        /// stay at their default of null.
        /// </summary>
        public ReplicationDataRetriever()
        {
            _servers = null;
            _masterServer = null;
            _dbContext = null;
            _logger = null;
            _ru = null;
            _rootTable = string.Empty;
            _rootUid = Guid.Empty;
            _syncInitialized = false;
            _lastSyncDate = null;
            _lastSyncReceivedAnchor = -1;
            _changeContextToExclude = null;

            _maxRowsToRetryDocument = null;
            _forcedRelationshipDocument = null;
            _processSyncReceivedAnchors = new Dictionary<string, long>();
            _format = new cyviRix.FrameworkBO.Util.formatting();
            _skipCreateConflictMessage = false;
            _lastCopiedObject = null;
            _lastCopiedObjectSyncReceivedAnchor = null;
            _lastCopiedObjectModifiedDate = null;
            _lastExternalSyncDate = null;
            _SqlQueryOptimizeOption = null;
            _overrideQueryHintXML = string.Empty;
        }
        #endregion

        #region ReplicationDataRetriever Method (static)
        /// <summary>
        /// A value counts as a usable object key only if it is not null, not DBNull, and its string
        /// form differs from Guid.Empty and from the GuidFirstObject and GuidDone sentinels. The
        /// checks compare ToString output with an ordinal, case-sensitive Equals, so a string key
        /// matches a sentinel only when written the way Guid.ToString formats it.
        /// </summary>
        public static bool IsObjectValid(object objectValue)
        {
            if (objectValue == null)
                return false;
            if (objectValue is DBNull)
                return false;

            string uidValue = objectValue.ToString();
            if (uidValue.Equals(Guid.Empty.ToString()))
                return false;

            if (objectValue.ToString().Equals(ReplicationConstants.GuidFirstObject.ToString()))
                return false;
            if (objectValue.ToString().Equals(ReplicationConstants.GuidDone.ToString()))
                return false;
            
            return true;
        }

        /// <summary>
        /// initialize max rows to retry from db, sequence based.
        /// </summary>
        public static void InitMaxRowToRetry(PRMServerPairContext servers, out XmlDocument maxRowsToRetryDocument, log4net.ILog logger)
        {
            // Asks the master server for the max-rows document, then falls back to the local cache
            // database, then to an empty document, so the out parameter always holds a loaded
            // XmlDocument.
            string maxRowsToRetryXML = string.Empty;
            // Up to five attempts. ReplicationExceptionUtil.HandleRetry decides whether a failure
            // may be retried; if it returns false the exception is rethrown, and a successful call
            // leaves the loop through the break.
            for (int retryAttempt = 0; retryAttempt < 5; ++retryAttempt)
            {
                try
                {
                    // Prefer to download from master server.
                    maxRowsToRetryXML = WCFConnectionCache.Invoke(
                        delegate(IReplicationUtilities service)
                        {
                            // Passes the master's PRM database and this machine's name, so the
                            // server can answer per machine.
                            return service.MaxRowsToRetry(servers.MasterServer.PrmDatabase, Environment.MachineName);
                        },
                        servers.MasterServer.GetURI,
                        (IDataStoreProfiler)null, null, null, true);
                }
                catch (Exception ex)
                {
                    if (!ReplicationExceptionUtil.HandleRetry(ex, retryAttempt))
                        throw;
                    continue;
                }
                break;
            }

            // The reply is accepted only when it starts with "<tables"; an empty or different
            // reply triggers a query against the cache database, and a failure there is only
            // logged, not thrown.
            if (string.IsNullOrEmpty(maxRowsToRetryXML) || !maxRowsToRetryXML.StartsWith("<tables"))
            {
                // If unable to download from master server, download from cache server instead.
                try
                {
                    using (ReplicationUtilities ru = new ReplicationUtilities())
                    {
                        maxRowsToRetryXML = ru.MaxRowsToRetry(servers.CacheServer.PrmDatabase, Environment.MachineName);
                    }
                }
                catch (Exception ex)
                {
                    Logging.LogException(logger, string.Format(
                        "Error occurs while retrieve max row to retry info from '{0}'.", servers.CacheServer.GetURI), ex);
                }
            }
            // The last fallback is an empty tables root, so LoadXml succeeds and MaxRows falls
            // back to its computed defaults for every table.
            if (string.IsNullOrEmpty(maxRowsToRetryXML) || !maxRowsToRetryXML.StartsWith("<tables"))
            {
                maxRowsToRetryXML = "<tables/>";
            }

            maxRowsToRetryDocument = new XmlDocument();
            // A reply that starts with "<tables" but is not well-formed XML still makes LoadXml
            // throw here.
            maxRowsToRetryDocument.LoadXml(maxRowsToRetryXML);
        }

        /// <summary>
        /// Max rows to fetch per server call, user define maxrows in sync progress window.
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public int MaxRows(string tableName, int sequence, ref int maxRowToFetchFromSql)
        {
            // Uses the instance's _maxRowsToRetryDocument; while that field is null, the static
            // overload goes straight to the sequence-based defaults.
            return MaxRows(tableName, sequence, _maxRowsToRetryDocument, ref maxRowToFetchFromSql, Logger);
        }

        /// <summary>
        /// Looks up the row limit for a table and retry sequence in the document, trying the
        /// table-specific MaxRows element first and the global one second. With no match it derives
        /// a limit from ReplicationConstants.MaxRecords. The ref parameter receives the SQL fetch
        /// size, and both outputs are raised to at least 1.
        /// </summary>
        public static int MaxRows(string tableName, int sequence, XmlDocument maxRowsToRetryDocument, ref int maxRowToFetchFromSql, log4net.ILog logger)
        {
            // Negative sequences are rejected outright; sequence 0 is allowed and means no
            // reduction.
            if (sequence < 0)
            {
                throw new DeveloperException("Invalid sequence.");
            }

            bool foundInfo = false;
            int maxRows = ReplicationConstants.MaxRecords;
            bool foundMaxRowToFetchFromSql = false;
            maxRowToFetchFromSql = maxRows / 2;

            if (maxRowsToRetryDocument != null)
            {
                // The table name and sequence are placed inside single-quoted XPath literals, so
                // both must match the attribute text exactly.
                string xpath = string.Format("tables/table[@name = '{0}']/MaxRows[@Sequence = '{1}']",
                    tableName, sequence.ToString());

                XmlElement maxRowsElem = maxRowsToRetryDocument.SelectSingleNode(xpath) as XmlElement;
                if (maxRowsElem == null)
                {
                    xpath = string.Format("tables/MaxRows[@Sequence = '{0}']",
                        sequence.ToString());

                    maxRowsElem = maxRowsToRetryDocument.SelectSingleNode(xpath) as XmlElement;
                }

                if (maxRowsElem != null)
                {
                    string maxRowsInElem = maxRowsElem.GetAttribute("value");
                    // A matched element whose value attribute is missing or not an integer is a
                    // configuration error and throws, rather than falling back to the default.
                    if (!int.TryParse(maxRowsInElem, out maxRows))
                    {
                        throw new DeveloperException(string.Format(
                            "Max rows to retry for table '{0}', sequence '{1}' is invalid.", tableName, sequence.ToString()));
                    }
                    foundInfo = true;

                    maxRowsInElem = maxRowsElem.GetAttribute("RowToFetchFromSql");
                    // RowToFetchFromSql is optional; when TryParse fails it leaves 0, and the
                    // check below replaces that with maxRows.
                    foundMaxRowToFetchFromSql = int.TryParse(maxRowsInElem, out maxRowToFetchFromSql);
                }
            }
            if (!foundInfo)
            {
                maxRows = ReplicationConstants.MaxRecords;
                // Default limits shrink as retries go on. Sequence 0 keeps MaxRecords, sequence 1
                // halves it, and sequence n divides by 2n; if MaxRecords were 1000, sequence 3
                // would give 1000 / 6 = 166.
                if (sequence > 0)
                {
                    maxRows = maxRows / Math.Max(2 * sequence, 2);
                }
            }

            if (!foundMaxRowToFetchFromSql)
            {
                maxRowToFetchFromSql = maxRows;
            }

            // Clamps to 1 so a configured 0 or negative value, or integer division reaching 0 at a
            // high sequence, still fetches at least one row.
            if (maxRows <= 0)
            {
                maxRows = 1;
            }

            if(maxRowToFetchFromSql <= 0)
            {
                maxRowToFetchFromSql = 1;
            }

            return maxRows;
        }

        #endregion ReplicationDataRetriever Method (static)


        #region IReplicationDataRetriever Members

        /// <summary>
        /// Entry point for a single root object. Init gets the caller's logger, a missing table is
        /// logged and skipped, and the call hands off to the upload or download routine with
        /// sequence 1, no admin flag, no parent relation and a fresh override map.
        /// </summary>
        public virtual void GetChanges(IDBContext dbContext, Guid cacheMachineUid, bool isUpload, string tableName, Guid objectUid, bool syncInitialized,
            DateTime lastSyncDate, long lastSyncReceivedAnchor, string objectDetailXML, log4net.ILog logger)
        {
            Init(dbContext, cacheMachineUid, tableName, objectUid, syncInitialized, lastSyncDate, lastSyncReceivedAnchor, logger);
            // This runs after Init so that Logger is already set for the skip message.
            if (!ReplicationConfigUtil.TableExists(tableName))
            {
                Util.Logging.LogMessage(Logger, string.Format("Replication: Table {0} does not exists - skipping", tableName), null);
                return;
            }

            List<ICacheTableValues> ctvsResults = new List<ICacheTableValues>();

            // Only the first primary-key column is used as the key, and the select-by column is
            // empty when none is configured.
            string keyColumn = KeyColumn(tableName);
            string selectByColumn = SelectByColumn(tableName);
            bool adminTable = false;
            int sequence = 1;
            IReplicationRelation itemToProcess = null;
            Dictionary<string, bool> overridePKFKColumnsRelationships = new Dictionary<string, bool>();

            if (isUpload)
            {
                GetDataViaSyncTask_Upload(cacheMachineUid, isUpload, tableName, keyColumn, selectByColumn,
                    objectUid, objectDetailXML, adminTable, sequence, itemToProcess, overridePKFKColumnsRelationships, ctvsResults);
            }
            else
            {
                GetDataViaSyncTask_Download(cacheMachineUid, isUpload, tableName, keyColumn, selectByColumn,
                    objectUid, objectDetailXML, adminTable, sequence, itemToProcess, overridePKFKColumnsRelationships, ctvsResults);
            }
        }

        /// <summary>
        /// This function retrieves object details for a given objectValue (from objectValues) of tableName (having filterbyColumn)
        /// </summary>
        /// <param name="servers"></param>
        /// <param name="cacheMachineUid"></param>
        /// <param name="isUpload"></param>
        /// <param name="tableName"></param>
        /// <param name="filterbyColumn"></param>
        /// <param name="objectValues"></param>
        /// <param name="syncInitialized"></param>
        /// <param name="lastSyncDate"></param>
        /// <param name="lastSyncReceivedAnchor"></param>
        /// <param name="updateFilter"></param>
        /// <param name="ctvsResults"></param>

        public virtual void GetChanges(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, string tableName, string filterbyColumn, List<object> objectValues,
            bool syncInitialized, DateTime lastSyncDate, long lastSyncReceivedAnchor, string updateFilter, List<ICacheTableValues> ctvsResults)
        {
            // Servers and _ru are set before Init, so Init's null check keeps this servers-bound
            // utility.
            Servers = servers;
            _ru = PRMReplicationUtil.Instance(servers);
            IDBContext dbContext = isUpload ? servers.CacheServer.PrmDatabase : servers.MasterServer.PrmDatabase;

            // No single root object here, so the root uid is Guid.Empty; the null logger makes
            // Init fall back to Logging.MyLogger.
            Init(dbContext, cacheMachineUid, tableName, Guid.Empty, syncInitialized, lastSyncDate, lastSyncReceivedAnchor, null);
            if (!ReplicationConfigUtil.TableExists(tableName))
            {
                Util.Logging.LogMessage(Logger, string.Format("Replication: Table {0} does not exists - skipping", tableName), null);
                return;
            }

            string keyColumn = KeyColumn(tableName);
            // A non-empty filter column from the caller takes the place of the configured
            // select-by column.
            string selectByColumn = !string.IsNullOrEmpty(filterbyColumn) ? filterbyColumn : SelectByColumn(tableName);
            bool adminTable = false;
            int sequence = 1;

            //Bulk up the objectValues
            for (int i = 0; i < objectValues.Count; i = i + 500)
            {
                List<object> objValuesToProcess = new List<object>(objectValues.GetRange(i, Math.Min(objectValues.Count - i, 500)));
                if(objValuesToProcess.Count <= 0)
                {
                    break;
                }
                IReplicationRelation itemToProcess = null;

                Dictionary<string, bool> overridePKFKColumnsRelationships = new Dictionary<string, bool>();

                if (isUpload)
                {
                    GetDataViaSyncTask_Upload(cacheMachineUid, isUpload, tableName, keyColumn, selectByColumn,
                        objValuesToProcess, adminTable, sequence, itemToProcess, overridePKFKColumnsRelationships, ctvsResults);
                }
                else
                {
                    GetDataViaSyncTask_Download(cacheMachineUid, isUpload, tableName, keyColumn, selectByColumn,
                        objValuesToProcess, adminTable, sequence, updateFilter, itemToProcess, overridePKFKColumnsRelationships, ctvsResults);
                }
            }
        }
        #endregion

        #region protected method

        /// <summary>
        /// Sets up shared state for a pass. It stores the context, uses Logging.MyLogger when no
        /// logger is given, creates the utility once (bound to Servers if present, otherwise to the
        /// context), resets the table map and loads process options before the
        /// OverrideReplicatedInfo check reads them.
        /// </summary>
        protected void Init(IDBContext dbContext, Guid cacheMachineUid, string tableName, Guid objectUid, bool syncInitialized,
            DateTime lastSyncDate, long lastSyncReceivedAnchor, log4net.ILog logger)
        {
            _dbContext = dbContext;
            _logger = logger != null ? logger : Logging.MyLogger;
            if (_ru == null)
            {
                if (Servers != null)
                {
                    _ru = PRMReplicationUtil.Instance(Servers);
                }
                else
                {
                    _ru = PRMReplicationUtil.Instance(_dbContext);
                }
            }
            _tablesToReplicate = new Dictionary<string, List<ReplicationRelation>>();
            LoadProcessOption();

            // When OverrideReplicatedInfo is false, the root table, uid, sync flag, date and
            // anchor from this call are ignored and the values already on the instance are kept.
            if (!OverrideReplicatedInfo.HasValue || OverrideReplicatedInfo.Value)
            {
                _rootTable = tableName;
                _rootUid = objectUid;
                _syncInitialized = syncInitialized;
                // Dates not strictly after FirstInstallDate, such as DateTime.MinValue or
                // FirstInstallDate itself, are stored as null, meaning no last sync date.
                if (IsValidDate(lastSyncDate))
                {
                    _lastSyncDate = lastSyncDate;
                }
                else
                {
                    _lastSyncDate = null;
                }
                _lastSyncReceivedAnchor = lastSyncReceivedAnchor;
            }

            // The exclusion list covers the maintenance, download and upload job contexts plus the
            // calling cache machine's uid as a string. It is built only when not retrieving for
            // retry on error, and only once per instance.
            if (_changeContextToExclude == null)
            {
                if (!RetrieveDataForRetryOnError.HasValue || !RetrieveDataForRetryOnError.Value)
                {
                    _changeContextToExclude = new List<string>(new string[]
                    {
                        ReplicationConstants.MaintenanceJob,
                        ReplicationConstants.DownloadJob,
                        ReplicationConstants.UploadJob,
                        cacheMachineUid.ToString()
                    });
                }
            }
        }

        /// <summary>
        /// Dispatches like the public single-object GetChanges but with empty object detail XML,
        /// reusing the state that an earlier Init left behind.
        /// </summary>
        protected virtual void GetChanges(Guid cacheMachineUid, bool isUpload, string tableName, string keyColumn, string selectByColumn, 
            Guid objectUid, ref long newSyncReceivedAnchor, ref Guid lastCopiedObject, 
            List<ICacheTableValues> ctvsResults)
        {
            bool adminTable = false;
            int sequence = 1;
            IReplicationRelation itemToProcess = null;
            Dictionary<string, bool> overridePKFKColumnsRelationships = new Dictionary<string, bool>();

            if (isUpload)
            {
                GetDataViaSyncTask_Upload(cacheMachineUid, isUpload, tableName, keyColumn, selectByColumn,
                    objectUid, string.Empty, adminTable, sequence, itemToProcess, overridePKFKColumnsRelationships, ctvsResults);
            }
            else
            {
                GetDataViaSyncTask_Download(cacheMachineUid, isUpload, tableName, keyColumn, selectByColumn,
                    objectUid, string.Empty, adminTable, sequence, itemToProcess, overridePKFKColumnsRelationships, ctvsResults);
            }
        }

        /// <summary>
        /// Walks relations depth-first. For each relation it retrieves rows into a temporary list,
        /// merges them into ctvsResults, lets ProcessResults gather the next relations, then
        /// recurses on that list. The recursion stops at a level whose list is empty, and the
        /// shared visited table is passed to the helpers that track already-seen keys.
        /// </summary>
        protected virtual void GetChanges(Guid cacheMachineUid, bool isUpload, Hashtable visited, 
            List<ReplicationRelation> listOfQueries, List<ICacheTableValues> ctvsResults)
        {
            if (listOfQueries.Count <= 0)
            {
                return;
            }

            foreach (ReplicationRelation itemToProcess in listOfQueries)
            {
                List<ICacheTableValues> ctvsResultsTemp = new List<ICacheTableValues>();
                List<ReplicationRelation> listOfQueriesTemp = new List<ReplicationRelation>();
                try
                {
                    // The anchor returned by RetrieveData is kept only in this local and is not
                    // carried further.
                    long maxSyncReceivedAnchor = -1;
                    string tableName = itemToProcess.FKTableName;
                    string columnName = itemToProcess.FKColumn;
                    // Uses the key values stored on the relation. When there are none, it derives
                    // them from rows already collected for the parent table, and skips the
                    // relation if that also yields nothing.
                    List<object> uniqueValues = ClientCacheManagerUtil.UniqueKeyValues(itemToProcess.KeyValues);
                    if (uniqueValues.Count <= 0)
                    {
                        uniqueValues = this.GetKeyValues(itemToProcess.PKTableName, itemToProcess.PKColumn, tableName, columnName, ctvsResults, visited);
                        if(uniqueValues.Count <= 0)
                        {
                            continue;
                        }
                    }

                    RetrieveData(cacheMachineUid, isUpload, tableName, columnName,
                        uniqueValues, itemToProcess.ThrottleAttachments, ref maxSyncReceivedAnchor, ctvsResultsTemp);

                    // Rows are merged into the overall list before ProcessResults runs, so lookups
                    // against ctvsResults_All already see this level's rows.
                    ClientCacheManagerUtil.StoreResults(ctvsResultsTemp, ctvsResults);

                    ProcessResults(cacheMachineUid, isUpload, itemToProcess, visited, listOfQueriesTemp, ctvsResultsTemp, ctvsResults);
                }
                finally
                {
                    // The temporary list is cleared even when retrieval throws; the recursion
                    // below runs only after a successful pass, because an exception leaves the
                    // loop first.
                    ClientCacheManagerUtil.ClearResults(ctvsResultsTemp);
                }
                GetChanges(cacheMachineUid, isUpload, visited, listOfQueriesTemp, ctvsResults);
            }
        }

        /// <summary>
        /// Stops when the temporary results have no rows for the relation's FK table. Otherwise it
        /// always queues the tables these rows depend on, and queues dependent tables only when
        /// ShouldFollow allows following from that table.
        /// </summary>
        protected void ProcessResults(Guid cacheMachineUid, bool isUpload, ReplicationRelation itemToProcess,  Hashtable visited, 
            List<ReplicationRelation> listOfQueries, List<ICacheTableValues> ctvsResults, 
            List<ICacheTableValues> ctvsResults_All)
        {
            if (!ClientCacheManagerUtil.ContainsData(itemToProcess.FKTableName, ctvsResults))
            {
                return;
            }

            GetThingsIDependOn(cacheMachineUid, isUpload, itemToProcess, visited, listOfQueries, ctvsResults, ctvsResults_All);

            if (ShouldFollow(_dbContext, cacheMachineUid, isUpload, string.Empty, itemToProcess.FKTableName,
                false, true))
            {
                GetThingsThatDependOnMe(cacheMachineUid, isUpload, itemToProcess, visited, listOfQueries, ctvsResults, ctvsResults_All);
            }
        }

        /// <summary>
        /// Reads the root rows by the select-by column, or by the key column when none is
        /// configured, then sets lastCopiedObject to GuidDone, the same sentinel IsObjectValid
        /// rejects, and returns the row count.
        /// </summary>
        protected int BulkSelectForRootTable(Guid cacheMachineUid, bool isUpload, string tableName, string keyColumn, string selectByColumn,
            Guid objectUid, ref long newSyncReceivedAnchor, ref Guid lastCopiedObject,
            List<ICacheTableValues> ctvsResults)
        {
            //Get the root table results
            string columnName = !string.IsNullOrEmpty(selectByColumn) ? selectByColumn : keyColumn;
            int resultCntForTableProcessed = RetrieveData(cacheMachineUid, isUpload, tableName, columnName,
                                                        objectUid, null, ref newSyncReceivedAnchor, ctvsResults);
            lastCopiedObject = ReplicationConstants.GuidDone;
            return resultCntForTableProcessed;
        }

        /// <summary>
        /// Collects the root table's self-referencing relations through the overload, then fetches
        /// each one once into ctvsResults without recursing further.
        /// </summary>
        protected void BulkSelectForRootSelfReferences(Guid cacheMachineUid, bool isUpload, string tableName, string keyColumn,
            List<ICacheTableValues> ctvsResults, List<ICacheTableValues> ctvsResults_All)
        {
            List<ReplicationRelation> listOfQueries = new List<ReplicationRelation>();

            BulkSelectForRootSelfReferences(cacheMachineUid, isUpload, tableName, keyColumn, listOfQueries, ctvsResults, ctvsResults_All);

            foreach (ReplicationRelation itemToProcess in listOfQueries)
            {
                long maxSyncReceivedAnchor = -1;
                RetrieveData(cacheMachineUid, isUpload,
                    itemToProcess.FKTableName, itemToProcess.FKColumn, ClientCacheManagerUtil.UniqueKeyValues(itemToProcess.KeyValues),
                    itemToProcess.ThrottleAttachments, ref maxSyncReceivedAnchor, ctvsResults);
            }
        }

        /// <summary>
        /// Returns 0 when there is no relation or it carries no key values; otherwise it fetches
        /// the dependent FK table with the anchor starting from LastSyncReceivedAnchor and returns
        /// the row count.
        /// </summary>
        protected int BulkSelectForRootDependentTable(Guid cacheMachineUid, bool isUpload, string tableName, string keyColumn,
            IReplicationRelation itemToProcess, List<ICacheTableValues> ctvsResults)
        {
            int noOfResultForTableProcessed = 0;
            if (itemToProcess != null)
            {
                List<object> uniqueValues = ClientCacheManagerUtil.UniqueKeyValues(itemToProcess.KeyValues);
                if (uniqueValues.Count > 0)
                {
                    long maxSyncReceivedAnchor = this.LastSyncReceivedAnchor;
                    noOfResultForTableProcessed = RetrieveData(cacheMachineUid, isUpload, itemToProcess.FKTableName, itemToProcess.FKColumn,
                        uniqueValues, itemToProcess.ThrottleAttachments, ref maxSyncReceivedAnchor, ctvsResults);
                }
            }
            return noOfResultForTableProcessed;
        }
        #endregion private method

        #region Property
        public IDBContext Context { get { return _dbContext; } }
        public log4net.ILog Logger { get { return _logger; } }

        public PRMReplicationUtil ReplicationUtil { get { return _ru; } }
        public IReplicationDBInfo DBInfo { get { return ReplicationUtil.DBInfo; } }

        public string RootTable
        {
            get { return _rootTable; }
            set { _rootTable = value; }
        }

        public Guid RootUid
        {
            get { return _rootUid; }
            set { _rootUid = value; }
        }

        public DateTime? LastSyncDate
        {
            get { return _lastSyncDate; }
            set { _lastSyncDate = value; }
        }

        public bool SyncInitialized
        {
            get { return _syncInitialized; }
            set { _syncInitialized = value; }
        }

        public long LastSyncReceivedAnchor
        {
            get { return _lastSyncReceivedAnchor; }
            set { _lastSyncReceivedAnchor = value; }
        }

        public PRMServerPairContext Servers
        {
            get { return _servers; }
            set { _servers = value; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        public Guid ReplicationQueueUid
        {
            get { return _replicationQueueUid; }
            set { _replicationQueueUid = value; }
        }

        public ReplicationQueueStatus StatusToPostIfFails
        {
            get { return _statusToPostIfFails; }
            set { _statusToPostIfFails = value; }
        }

        public PRMServerContext MasterServer
        {
            get { return _masterServer; }
            set { _masterServer = value; }
        }

        public DateTime ExpiredDate
        {
            get { return _expiredDate; }
            set { _expiredDate = value; }
        }

        public bool? RetrieveDataForRetryOnError
        {
            get { return _retrieveDataForRetryOnError; }
            set { _retrieveDataForRetryOnError = value; }
        }

        public DateTime? ProcessStartDateTime
        {
            get { return _processStartDateTime; }
            set { _processStartDateTime = value; }
        }

        public long? ProcessSyncReceivedAnchor
        {
            get { return _processSyncReceivedAnchor; }
            set { _processSyncReceivedAnchor = value; }
        }

        /// <summary>
        /// The setter copies the incoming dictionary, so later changes to the caller's instance do
        /// not reach this object; assigning null throws from the Dictionary constructor.
        /// </summary>
        public Dictionary<string, long> ProcessSyncReceivedAnchors
        {
            get { return _processSyncReceivedAnchors; }
            set { _processSyncReceivedAnchors = new Dictionary<string, long>(value); }
        }

        public bool? OverrideReplicatedInfo
        {
            get { return _overrideReplicatedInfo; }
            set { _overrideReplicatedInfo = value; }
        }

        public bool? IsGlobalReplicationDone
        {
            get { return _IsGlobalReplicationDone; }
            set { _IsGlobalReplicationDone = value; }
        }

        public bool? IsNewSyncReceivedAnchor_RawAttachmentInit
        {
            get { return _isNewSyncReceivedAnchor_RawAttachmentInit; }
            set { _isNewSyncReceivedAnchor_RawAttachmentInit = value; }
        }

        public DateTime? LastSyncDate_RawAttachment
        {
            get { return _lastSyncDate_RawAttachment; }
            set { _lastSyncDate_RawAttachment = value; }
        }

        public long? LastSyncReceivedAnchor_RawAttachment
        {
            get { return _lastSyncReceivedAnchor_RawAttachment; }
            set { _lastSyncReceivedAnchor_RawAttachment = value; }
        }

        public long? NewSyncReceivedAnchor_RawAttachment
        {
            get { return _newSyncReceivedAnchor_RawAttachment; }
            set { _newSyncReceivedAnchor_RawAttachment = value; }
        }

        public XmlDocument ObjectDetailDocument { get { return _objectDetailDocument; } set { _objectDetailDocument = value; } }
        /// <summary>
        /// Loaded on first read from the cache database's ReplicationSettings row named
        /// Replication.ForcedRelationships. Any failure, including a null Servers, is caught and
        /// logged, and an empty ForcedRelationships root is used. The result is cached either way,
        /// so a failed load is not retried on this instance.
        /// </summary>
        public XmlDocument ForcedRelationshipDocument
        {
            get
            {
                if (_forcedRelationshipDocument == null)
                {
                    string xmlValue = string.Empty;
                    try
                    {
                        using (ObjectContext oc = Servers.CacheServer.PrmDatabase.GetObjectContext(GetType().ToString(), true))
                        {
                            ReplicationSettingsFactory factory = new ReplicationSettingsFactory(oc);
                            FetchSpecification fs = new FetchSpecification(factory.EntityMap);
                            // Only the first matching settings row is fetched and used.
                            fs.FetchLimit = 1;

                            DynamicQualifier queryQualifier = new DynamicQualifier();
                            queryQualifier.AppendCondition("Name", DynamicQualifier.ComparisonType.Equal, "Replication.ForcedRelationships");
                            fs.Qualifier = queryQualifier.Qualifer;
                            ReplicationSettings rs = factory.FindFirst(fs);
                            if (rs != null)
                            {
                                if (!rs.IsDBNullValue("XMLValue"))
                                {
                                    xmlValue = rs.XMLValue;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.LogError(_logger, "Unable to retrieve Replication.ForcedRelationships", ex);
                    }
                    if (string.IsNullOrEmpty(xmlValue))
                    {
                        xmlValue = "<ForcedRelationships/>";
                    }
                    _forcedRelationshipDocument = new XmlDocument();
                    _forcedRelationshipDocument.LoadXml(xmlValue);
                }
                return _forcedRelationshipDocument;
            }
        }
        public bool SkipCreateConflictMessage { get { return _skipCreateConflictMessage; } set { _skipCreateConflictMessage = value; } }

        public object LastCopiedObject { get { return _lastCopiedObject; } set { _lastCopiedObject = value; } }
        public long? LastCopiedObjectSyncReceivedAnchor { get { return _lastCopiedObjectSyncReceivedAnchor; } set { _lastCopiedObjectSyncReceivedAnchor = value; } }
        public DateTime? LastCopiedObjectModifiedDate { get { return _lastCopiedObjectModifiedDate; } set { _lastCopiedObjectModifiedDate = value; } }
        public DateTime? LastExternalSyncDate { get { return _lastExternalSyncDate; } set { _lastExternalSyncDate = value; } }
        public string OverrideQueryHintXML { get { return _overrideQueryHintXML; } }
        #endregion property

        public string KeyColumn(string tableName)
        {
            // Composite keys contribute only their first column.
            return ReplicationConfigUtil.GetPrimaryKeyColumns(tableName)[0];
        }

        /// <summary>
        /// Turns a null configured value into an empty string, so callers can test with
        /// IsNullOrEmpty or compare to empty.
        /// </summary>
        public string SelectByColumn(string tableName)
        {
            string selectByColumn = ReplicationConfigUtil.SelectByColumn(tableName);
            if (string.IsNullOrEmpty(selectByColumn))
            {
                selectByColumn = string.Empty;
            }
            return selectByColumn;
        }

        public bool IsReplicateEverything(Guid cacheMachineUid)
        {
            // An unknown cache machine counts as not replicating everything.
            ViewListCacheMachine cacheMachine = ReplicationUtil.GetCacheMachine((DBContext)this.Context, cacheMachineUid);
            return !(cacheMachine == null) && cacheMachine.ReplicateEverything;
        }

        public bool IsValidDate(DateTime date)
        {
            // The comparison is strict, so FirstInstallDate itself is not a valid sync date.
            return date > ReplicationUtil.FirstInstallDate;
        }

        /// <summary>
        /// The table name is not used; every table gets the same stored external sync date.
        /// </summary>
        public DateTime? GetLastExternalSyncDate(string tableName)
        {
            return _lastExternalSyncDate;
        }

        /// <summary>
        /// Returns null for every table.
        /// </summary>
        public DateTime? ExternalSyncDate(string tableName)
        {
            return null;
        }

        /// <summary>
        /// A non-empty admin-table map for the cache machine decides on its own. Only when that map
        /// is empty does the rule config decide, through a table element whose EMRAdminTable
        /// attribute equals bool.TrueString, which is "True".
        /// </summary>
        public bool IsAdminTable(Guid cacheMachineUid, string tableName)
        {
            Dictionary<string, int> adminTables = ReplicationUtil.AdminTables(this.Context, cacheMachineUid);
            if (adminTables.Count > 0)
            {
                return adminTables.ContainsKey(tableName);
            }

            XmlDocument ruleConfigDocument = ReplicationRuleConfig.GetReplicationRuleConfig(null, false);
            string xpath = string.Format("tables/table[@name = '{0}'][@EMRAdminTable=\"{1}\"]", tableName, bool.TrueString);
            XmlElement tableElem = ruleConfigDocument.SelectSingleNode(xpath) as XmlElement;
            return tableElem != null;
        }

        public bool IsNonAdminTable(string tableName)
        {
            // The table name must match a listed non-admin table exactly, including case.
            return ReplicationUtil.DBInfo.NonAdminTables.Exists(s => s.Equals(tableName));
        }

        /// <summary>
        /// Prepares a purge against the cache database. Init receives syncInitialized true, anchor
        /// -1 and FirstInstallDate, which IsValidDate rejects, so the last sync date becomes null
        /// before DoPurge runs.
        /// </summary>
        public void Purge(PRMServerPairContext servers, Guid cacheMachineUid, string tableName, Guid objectUid)
        {
            Servers = servers;
            _ru = PRMReplicationUtil.Instance(servers);
            IDBContext dbContext = servers.CacheServer.PrmDatabase;

            Init(dbContext, cacheMachineUid, tableName, Guid.Empty, true, _ru.FirstInstallDate, -1, null);
            DoPurge(cacheMachineUid, tableName, objectUid);
        }
    }
}
