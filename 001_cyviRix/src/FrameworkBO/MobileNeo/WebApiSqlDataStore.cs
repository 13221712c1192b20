/*
 * Implements IDataStore by forwarding each data operation to a WebApiSqlDataService and sending
 * along a context object built fresh for each call. That context carries the device id, the user
 * id, the DBContext server and database, and audit entries taken from ExtendedProperties. Two app
 * settings read at construction decide whether results come back as a stream, unpacked with
 * PDSUtility.GetObject up to a configured size, or as a serializer object. Command-style calls
 * retry on SQL deadlock. Fetch calls wrap failures in a new exception, push rows into an
 * IObjectStore or a new DataSet, raise ColumnMismatch for reported mismatches, and clear one-shot
 * audit entries when they finish. Saves copy extended properties into the DataSet, stamp
 * LastModifiedDate on changed rows and tell the entity map factory which cached tables changed.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using Neo.Core;
using Neo.Core.Util;
using Neo.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace FrameworkBO.MobileNeo
{
    /// <summary>
    /// Holds no connection of its own; every server round trip goes through _sqlDataService, and
    /// per-call state flows only through ExtendedProperties and the context that
    /// BuildDataStoreContext derives from it.
    /// </summary>
    public class WebApiSqlDataStore : IDataStore
    {
        /// <summary>
        /// Retry loops run with retryCount 0, 1 and 2, so a deadlocked call gets at most three
        /// attempts; only attempts 0 and 1 may continue, and a deadlock on attempt 2 is rethrown.
        /// </summary>
        const int cMaxRetry = 2;

        /// <summary>
        /// Clones receive this same instance, so calling Dispose on the original or on any clone
        /// disposes the service for all of them.
        /// </summary>
        readonly WebApiSqlDataService _sqlDataService;

        string _caller;
        /// <summary>
        /// Created on first read of ExtendedProperties; Clone reads the field directly so that
        /// cloning does not create an empty collection.
        /// </summary>
        PropertyCollection _extendedProperties;
        /// <summary>
        /// Defaults to false, which selects the serializer-returning service calls, unless the
        /// UsePRMDataStream setting parses as true.
        /// </summary>
        bool _bUsePrmDataStream;
        /// <summary>
        /// Defaults to 1024*1024 = 1,048,576 and is passed to PDSUtility.GetObject and to the
        /// stream save calls; the PRMDataStreamSize setting replaces it.
        /// </summary>
        int _prmDataStreamSize=1024*1024;
        /// <summary>
        /// Both null and Guid.Empty count as no user when the call context is built.
        /// </summary>
        Guid? _userId;
        string _deviceId;

        /// <summary>
        /// Stores the service and the device id, then leaves the remaining setup, including reading
        /// configuration, to InitDralanoNowSqlDataStore.
        /// </summary>
        public WebApiSqlDataStore(WebApiSqlDataService sqlDataService, Guid? userId, string deviceId, IDBContext dbContext, string caller)
        {
            this._sqlDataService = sqlDataService;
            this._deviceId = deviceId;
            InitDralanoNowSqlDataStore(userId, _deviceId, dbContext, caller);
        }

        /// <summary>
        /// Runs once per instance, including for every clone; a missing, empty or unparsable
        /// setting leaves the matching field at its default.
        /// </summary>
        void InitDralanoNowSqlDataStore(Guid? userId, string deviceId, IDBContext dbContext, string caller)
        {
            _userId = userId;
            this.DBContext = dbContext;
            _caller = caller;
            this._deviceId = deviceId;

            // bool.TryParse accepts "true" or "false" in any letter case; any other text, such as
            // "1", keeps the stream path off.
            var enabled = System.Configuration.ConfigurationManager.AppSettings["UsePRMDataStream"];
            if (!string.IsNullOrEmpty(enabled))
            {
                bool b;
                if (bool.TryParse(enabled, out b))
                {
                    _bUsePrmDataStream = b;
                }
            }
            // Any text that int.TryParse accepts replaces the size; for example "2097152" sets
            // 2,097,152, while "2MB" keeps 1,048,576.
            var ps = System.Configuration.ConfigurationManager.AppSettings["PRMDataStreamSize"];
            if (!string.IsNullOrEmpty(ps))
            {
                int i;
                if (int.TryParse(ps, out i))
                {
                    _prmDataStreamSize = i;
                }
            }


        }

        /// <summary>
        /// DBServer and DatabaseServer both read DBContext.Server; DBContext must be set before any
        /// call that builds a context, or these getters throw.
        /// </summary>
        public string DBServer { get { return DBContext.Server; } }
        public string Database { get { return DBContext.Database; } }
        public string DatabaseServer { get { return DBContext.Server; } }

        /// <summary>
        /// Always false for this store.
        /// </summary>
        public bool ConvertDataSetToBusinessObjects
        {
            get { return false; }
        }

        /// <summary>
        /// Never assigned in this class, so it stays 0 and is only reported next to ServerCount in
        /// CountChanged.
        /// </summary>
        public int CacheCount { get; private set; }
        /// <summary>
        /// Raised through IncrementServerCount, which also fires CountChanged; FetchPivotDataSet
        /// instead increments it directly without firing the event.
        /// </summary>
        public int ServerCount { get; private set; }

        public bool EnableUncommittedReads { get { return false; } }

        /// <summary>
        /// Clone passes this same reference on, so a clone and its source share one DBContext.
        /// </summary>
        public IDBContext DBContext { get; set; }

        /// <summary>
        /// Keys read here: AuditWorkstation, AuditDescription, DefaultAuditDescription,
        /// AuditPatientUid, AuditReads and NoAudit; SaveChanges also copies every entry into the
        /// DataSet being saved.
        /// </summary>
        public PropertyCollection ExtendedProperties
        {
            get { return _extendedProperties ?? (_extendedProperties = new PropertyCollection()); }
        }

        /// <summary>
        /// Sets col to val in every Added or Modified row of every table that has that column;
        /// Unchanged and Deleted rows are left alone, and a null DataSet or one with no tables
        /// returns at once.
        /// </summary>
        public static void UpdateRowValue(DataSet ds, string col, object val)
        {
            if (ds == null || ds.Tables.Count == 0) return;

            foreach (DataTable dt in ds.Tables)
            {
                // Tables without the column are skipped, so with tables A (has LastModifiedDate)
                // and B (does not) only A's changed rows receive the value.
                if (dt.Columns[col] != null)
                {
                    // Setting a field does not change an Added row's state, and a Modified row
                    // stays Modified, so the filter still holds for later rows.
                    foreach (var dr in dt.Rows.Cast<DataRow>().
                        Where(row => row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified))
                    {
                        dr[col] = val;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new context on every call, so retries and later calls each see the
        /// ExtendedProperties as they are at that moment; AuditReads and NoAudit are removed as
        /// they are read, so each affects only the next context built.
        /// </summary>
        IDataStoreContext BuildDataStoreContext()
        {
            WebApiDataStoreContext dataStoreContext = new WebApiDataStoreContext(_deviceId, DBServer, Database);

            // Leaves LastModifiedByUid at the context's own default when there is no user.
            if (_userId != null && _userId != Guid.Empty)
                dataStoreContext.LastModifiedByUid = _userId.Value;
            // The values are cast directly, so a non-string AuditWorkstation or AuditDescription,
            // or a non-Guid AuditPatientUid, throws InvalidCastException here.
            if (ExtendedProperties.ContainsKey("AuditWorkstation"))
                dataStoreContext.ClientMachineName = (string)ExtendedProperties["AuditWorkstation"];
            else
                dataStoreContext.ClientMachineName = System.Environment.MachineName.ToLower();
            // AuditDescription wins over DefaultAuditDescription; the first is removed after each
            // fetch or save, while the default stays and applies to later calls.
            if (ExtendedProperties.ContainsKey("AuditDescription"))
                dataStoreContext.AuditDescription = (string)ExtendedProperties["AuditDescription"];
            else if (ExtendedProperties.ContainsKey("DefaultAuditDescription"))
                dataStoreContext.AuditDescription = (string)ExtendedProperties["DefaultAuditDescription"];

            // Not removed by this class, so it applies to every later call until the caller clears
            // it.
            if (ExtendedProperties.ContainsKey("AuditPatientUid"))
                dataStoreContext.AuditPatientUid = (Guid)ExtendedProperties["AuditPatientUid"];
            // ORs the read flag into whatever AuditMode the new context starts with; a false value
            // adds nothing but is still removed.
            if (ExtendedProperties.ContainsKey("AuditReads"))
            {
                if ((bool)ExtendedProperties["AuditReads"])
                    dataStoreContext.AuditMode |= AuditModes.Read;
                ExtendedProperties.Remove("AuditReads");
            }
            // Checked after AuditReads, so when both are true the result is AuditModes.None, which
            // also drops the read flag just added.
            if (ExtendedProperties.ContainsKey("NoAudit"))
            {
                if ((bool)ExtendedProperties["NoAudit"])
                    dataStoreContext.AuditMode = AuditModes.None;
                ExtendedProperties.Remove("NoAudit");
            }

            return dataStoreContext;
        }

        /// <summary>
        /// Returns a new store on the same service, user, device, DBContext and caller; counters
        /// start at 0 and no event handlers are copied.
        /// </summary>
        public object Clone()
        {
            // The constructor reads app settings again, but the two stream fields are overwritten
            // below, so the clone keeps this instance's values.
            WebApiSqlDataStore dataStore = new WebApiSqlDataStore(_sqlDataService, _userId, _deviceId, DBContext, _caller);

            // Copies entries into a new collection, so adding or removing keys on one store does
            // not affect the other, although the values themselves are the same objects.
            if (_extendedProperties != null)
            {
                dataStore._extendedProperties = new PropertyCollection();
                foreach (object key in _extendedProperties.Keys)
                    dataStore._extendedProperties[key] = _extendedProperties[key];
            }

            dataStore._bUsePrmDataStream = this._bUsePrmDataStream;
            dataStore._prmDataStreamSize = this._prmDataStreamSize;

            return dataStore;
        }

        public event EventHandler<CountEventArgs> CountChanged;
        /// <summary>
        /// Raises CountChanged only when at least one handler is attached.
        /// </summary>
        void OnCountChanged(CountEventArgs e)
        {
            if (CountChanged != null)
                CountChanged(this, e);
        }

        public event ObjectContext.ColumnMismatchHandler ColumnMismatch;
        /// <summary>
        /// Raises ColumnMismatch once for each mismatched column name, passing the same command
        /// text and stack trace every time.
        /// </summary>
        void OnColumnMismatch(string command, IEnumerable<string> columnMismatches, StackTrace stackTrace)
        {
            if (ColumnMismatch != null)
                foreach (string columnMismatch in columnMismatches)
                    ColumnMismatch(this, command, columnMismatch, stackTrace);
        }

        public event EventHandler<ServerCommunicationEventArgs> ServerCommunicationStateChanged;
        /// <summary>
        /// Only the Started state increments ServerCount and returns the new count; other states
        /// return -1, and the event is raised either way.
        /// </summary>
        int OnServerCommunicationStateChanged(ServerCommunicationEventArgs.CommunicationState state)
        {
            int attempt = -1;
            if (state == ServerCommunicationEventArgs.CommunicationState.Started)
                attempt = IncrementServerCount();
            if (ServerCommunicationStateChanged != null)
                ServerCommunicationStateChanged(this, new ServerCommunicationEventArgs(state));
            return attempt;
        }

        /// <summary>
        /// Increments ServerCount, reports both counters through CountChanged, then returns the new
        /// ServerCount.
        /// </summary>
        int IncrementServerCount()
        {
            ServerCount++;
            OnCountChanged(new CountEventArgs(CacheCount, ServerCount));
            return ServerCount;
        }

        /// <summary>
        /// Returns true only when the entity map holds cached objects, the fetch has a single
        /// primary key value, the object with that key is cached, and every span it asks for
        /// reaches cached maps.
        /// </summary>
        bool IsFetchSpecObjectCached(IFetchSpecification fetchSpec)
        {
            if (!fetchSpec.EntityMap.HasCachedObjects)
                return false;

            // A null value ends the check with false; otherwise it becomes the key of an ObjectId
            // on the map's table.
            object value = fetchSpec.QualifierIsPrimaryKey;

            if (value == null)
                return false;

            ObjectId oid = new ObjectId(fetchSpec.EntityMap.TableName, value);
            if (fetchSpec.EntityMap.IsObjectCached(oid) == false)
                return false;

            return IsFetchSpecSpansCached(fetchSpec);
        }

        /// <summary>
        /// Walks each dot-separated span from the fetch's root entity map and fails as soon as a
        /// map on the path has CacheType.None; a null or empty Spans array counts as cached.
        /// </summary>
        bool IsFetchSpecSpansCached(IFetchSpecification fetchSpec)
        {
            if (fetchSpec.Spans == null || fetchSpec.Spans.Length == 0)
                return true;

            foreach (string span in fetchSpec.Spans)
            {
                // For a span "A.B", part "A" is resolved from the root map and part "B" from
                // whatever map "A" led to.
                string[] spanParts = span.Split('.');
                IEntityMap applicationEntityMap = fetchSpec.EntityMap;
                IEntityMap containingEntityMap = null;
                for (int i = 0; i < spanParts.Length; i++)
                {
                    RelationInfo relationInfo;

                    if (i == 0)
                        containingEntityMap = fetchSpec.EntityMap;
                    else if (containingEntityMap != null && containingEntityMap.HasRelation(spanParts[i - 1]))
                    {
                        relationInfo = containingEntityMap.GetRelationInfo(spanParts[i - 1]);
                        containingEntityMap = (containingEntityMap == relationInfo.ParentEntity) ? relationInfo.ChildEntity : relationInfo.ParentEntity;
                    }
                    else
                        containingEntityMap = DefaultEntityMapFactory.SharedInstance.GetMap(spanParts[i - 1]);

                    // When the current map has a relation with this name, the walk moves to the
                    // relation's other end (the child if the current map is the parent, otherwise
                    // the parent); without such a relation the name is looked up as a map in the
                    // shared factory.
                    if (applicationEntityMap.HasRelation(spanParts[i]))
                    {
                        relationInfo = applicationEntityMap.GetRelationInfo(spanParts[i]);
                        applicationEntityMap = (applicationEntityMap == relationInfo.ParentEntity) ? relationInfo.ChildEntity : relationInfo.ParentEntity;
                    }
                    else
                        applicationEntityMap = DefaultEntityMapFactory.SharedInstance.GetMap(spanParts[i]);

                    // One uncached map anywhere on any span makes the whole fetch count as not
                    // cached.
                    if (applicationEntityMap.IsCached == EntityMap.CacheType.None)
                        return false;
                }
            }

            return true;
        }


        #region IDataStore Members

        /// <summary>
        /// Disposes the service, which clones share.
        /// </summary>
        public void Dispose()
        {
            _sqlDataService.Dispose();
        }

        /// <summary>
        /// Up to three attempts, retried immediately with no delay and only for NeoExceptions that
        /// ExceptionProcessor.IsSqlDeadlock recognizes; every other exception propagates unwrapped
        /// on the first try.
        /// </summary>
        public int ExecuteNonQuery(params IDataStoreCommand[] dscs)
        {
            for (int retryCount = 0; retryCount <= cMaxRetry; retryCount++)
            {
                try
                {
                    int duration;
                    // The duration reported by the service is discarded.
                    int count = _sqlDataService.ExecuteNonQueryDuration(dscs, BuildDataStoreContext(), out duration);
                    return count;
                }
                catch (NeoException e)
                {
                    // On attempt 0 or 1 a deadlock loops again and builds a new context; a
                    // deadlock on attempt 2, or any other NeoException, is rethrown unchanged.
                    if (retryCount < cMaxRetry && ExceptionProcessor.IsSqlDeadlock(e))
                    {
                        continue;
                    }
                    throw;
                }
            }
            // Reached only if the loop ends without returning or throwing, which the loop body
            // rules out; it exists so every path ends in a return or a throw.
            throw new InvalidOperationException();
        }



        /// <summary>
        /// Same retry pattern as ExecuteNonQuery, returning the service's scalar as an object.
        /// </summary>
        public object ExecuteScalar(IDataStoreCommand dsc)
        {
            for (int retryCount = 0; retryCount <= cMaxRetry; retryCount++)
            {
                try
                {
                    int duration;
                    object value = _sqlDataService.ExecuteScalarDuration(dsc, BuildDataStoreContext(), out duration);
                    return value;
                }
                catch (NeoException e)
                {
                    if (retryCount < cMaxRetry && ExceptionProcessor.IsSqlDeadlock(e))
                    {
                        continue;
                    }
                    throw;
                }
            }
            throw new InvalidOperationException();
        }
        /// <summary>
        /// Same retry pattern, returning whatever object the service's ExecuteWithMessages
        /// produces.
        /// </summary>
        public object ExecuteWithMessages(IDataStoreCommand dsc)
        {
            for (int retryCount = 0; retryCount <= cMaxRetry; retryCount++)
            {
                try
                {
                    object value = _sqlDataService.ExecuteWithMessages(dsc, BuildDataStoreContext());
                    return value;
                }
                catch (NeoException e)
                {
                    if (retryCount < cMaxRetry && ExceptionProcessor.IsSqlDeadlock(e))
                    {
                        continue;
                    }
                    throw;
                }
            }
            throw new InvalidOperationException();
        }





        /// <summary>
        /// Same retry pattern; returns the service's boolean for the given table and key values as
        /// it comes.
        /// </summary>
        public bool VerifyDelete(string tableName, params object[] primaryKeys)
        {
            for (int retryCount = 0; retryCount <= cMaxRetry; retryCount++)
            {
                try
                {
                    bool bIsTableInUse = _sqlDataService.VerifyDelete(tableName, primaryKeys, BuildDataStoreContext());
                    return bIsTableInUse;
                }
                catch (NeoException e)
                {
                    if (retryCount < cMaxRetry && ExceptionProcessor.IsSqlDeadlock(e))
                    {
                        continue;
                    }
                    throw;
                }
            }
            throw new InvalidOperationException();
        }
        /// <summary>
        /// Same retry pattern; returns the service's boolean for whether a row with these key
        /// values exists.
        /// </summary>
        public bool Exists(string tableName, params object[] primaryKeys)
        {
            for (int retryCount = 0; retryCount <= cMaxRetry; retryCount++)
            {
                try
                {
                    bool bExists = _sqlDataService.Exists(tableName, primaryKeys, BuildDataStoreContext());
                    return bExists;
                }
                catch (NeoException e)
                {
                    if (retryCount < cMaxRetry && ExceptionProcessor.IsSqlDeadlock(e))
                    {
                        continue;
                    }
                    throw;
                }
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Fetches a stored procedure's results and loads them into os; there is no deadlock retry
        /// here, and any failure, including one during loading, is wrapped in a NeoException that
        /// names the procedure and its parameters.
        /// </summary>
        public IEntityObjectList FetchStoredProcedure
            (IObjectStore os, string storedProcedure, bool useBusinessObjects = false,
            int timeout = -1, bool removeRowsNotReturned = false, params object[] parameters)
        {
            try
            {
                IPrmDataSetSerializer serializer;
                // The stream path asks for a raw stream and unpacks it locally; the other path
                // gets a ready serializer from the service.
                if (_bUsePrmDataStream)
                {
                    var stream = _sqlDataService.PDSFetchStoredProcedure(useBusinessObjects, storedProcedure, parameters, BuildDataStoreContext(), timeout);
                    // If the unpacked object is not an IPrmDataSetSerializer, the as cast gives
                    // null and the next call throws, which ends up wrapped by the catch below.
                    serializer = PDSUtility.GetObject(stream, _prmDataStreamSize) as IPrmDataSetSerializer;
                }
                else
                {
                    serializer = _sqlDataService.FetchStoredProcedure(useBusinessObjects, storedProcedure, parameters, BuildDataStoreContext(), timeout);
                }
                List<string> columnMismatches;
                // Any mismatched column names come back in columnMismatches and are raised as
                // ColumnMismatch events before the list is returned.
                IEntityObjectList list = serializer.LoadIntoObjectStore(os, removeRowsNotReturned, false, out columnMismatches);

                if (columnMismatches != null && columnMismatches.Count > 0)
                    OnColumnMismatch(storedProcedure, columnMismatches, new StackTrace(true));

                return list;
            }
            catch (Exception ex)
            {
                // Catches every exception type, so callers see only NeoException, with the
                // original kept as the inner exception.
                throw new NeoException("Error getting data from Stored Procedure " + storedProcedure + "(" + NeoTracing.ConvertParametersToString(parameters, true) + ")", ex);
            }
            finally
            {
                RemoveAuditExtendedProperties();
            }
        }



        /// <summary>
        /// Passes -1 as the timeout to the overload below.
        /// </summary>
        public DataSet FetchDataSet(string storedProcedure, params object[] parameters)
        {
            return FetchDataSet(storedProcedure, -1, parameters);
        }

        /// <summary>
        /// Like FetchStoredProcedure, but always asks for plain rows (useBusinessObjects false) and
        /// returns a new DataSet, with no column mismatch check.
        /// </summary>
        public DataSet FetchDataSet(string storedProcedure, int timeout = -1, params object[] parameters)
        {
            try
            {
                IPrmDataSetSerializer serializer;
                if (_bUsePrmDataStream)
                {
                    var stream = _sqlDataService.PDSFetchStoredProcedure(false, storedProcedure, parameters, BuildDataStoreContext(), timeout);
                    serializer = PDSUtility.GetObject(stream, _prmDataStreamSize) as IPrmDataSetSerializer;
                }
                else
                {
                    serializer = _sqlDataService.FetchStoredProcedure(false, storedProcedure, parameters, BuildDataStoreContext(), timeout);

                }
                return serializer.LoadIntoNewDataSet();
            }
            catch (Exception ex)
            {
                throw new NeoException("Error getting data from FetchDataSet " + storedProcedure + "(" + NeoTracing.ConvertParametersToString(parameters, true) + ")", ex);
            }
            finally
            {
                RemoveAuditExtendedProperties();
            }
        }



        /// <summary>
        /// Uses the same FetchRows service calls as FetchRows, but loads the result into a new
        /// DataSet instead of an object store.
        /// </summary>
        public DataSet FetchDataSet(IFetchSpecification fetchSpec, int timeout)
        {
            try
            {
                IPrmDataSetSerializer serializer;
                if (_bUsePrmDataStream)
                {
                    var stream = _sqlDataService.PDSFetchRows(fetchSpec, timeout, BuildDataStoreContext());
                    serializer = PDSUtility.GetObject(stream, _prmDataStreamSize) as IPrmDataSetSerializer;
                }
                else
                {
                    serializer = _sqlDataService.FetchRows(fetchSpec, timeout, BuildDataStoreContext());
                }
                return serializer.LoadIntoNewDataSet();
            }
            catch (Exception ex)
            {
                throw new NeoException("Error getting data from FetchDataSet " + fetchSpec, ex);
            }
            finally
            {
                RemoveAuditExtendedProperties();
            }
        }

        /// <summary>
        /// Retries deadlocks like ExecuteNonQuery, but the outer catch then wraps every failure,
        /// including the final deadlock, in ApplicationException; this method does not clear the
        /// audit entries.
        /// </summary>
        public string FetchPivotDataSet(IFetchSpecification fetchSpec, string pivotColumn, string[] pivotValues)
        {
            try
            {
                for (int retryCount = 0; retryCount <= cMaxRetry; retryCount++)
                {
                    try
                    {
                        string xml = _sqlDataService.FetchPivotDataSet(fetchSpec, pivotColumn, pivotValues, BuildDataStoreContext());
                        // Counted on success only, and without raising CountChanged.
                        this.ServerCount++;
                        return xml;
                    }
                    catch (NeoException e)
                    {
                        if (retryCount < cMaxRetry && ExceptionProcessor.IsSqlDeadlock(e))
                        {
                            continue;
                        }

                        throw;
                    }
                }

                // Wrapped by the outer catch like any other exception if it is ever reached.
                throw new InvalidOperationException();
            }
            catch (Exception ex)
            {
                // The message shows the fetch specification, using its ToString form.
                throw new ApplicationException("FetchPivotDataSet " + fetchSpec, ex);
            }

        }

        /// <summary>
        /// Fetches rows by specification into os, with the same stream choice, mismatch reporting,
        /// wrapping and audit cleanup as FetchStoredProcedure; a null fetchSpec appears as "null"
        /// in the error message.
        /// </summary>
        public IEntityObjectList FetchRows(IObjectStore os, IFetchSpecification fetchSpec, bool removeRowsNotReturned, int timeout)
        {
            try
            {
                IPrmDataSetSerializer serializer;
                if (_bUsePrmDataStream)
                {
                    var stream = _sqlDataService.PDSFetchRows(fetchSpec, timeout, BuildDataStoreContext());
                    serializer = PDSUtility.GetObject(stream, _prmDataStreamSize) as IPrmDataSetSerializer;
                }
                else
                {
                    serializer = _sqlDataService.FetchRows(fetchSpec, timeout, BuildDataStoreContext());
                }

                List<string> columnMismatches;
                IEntityObjectList list = serializer.LoadIntoObjectStore(os, removeRowsNotReturned, false, out columnMismatches);

                if (columnMismatches != null && columnMismatches.Count > 0)
                    OnColumnMismatch(fetchSpec.ToString(), columnMismatches, new StackTrace(true));

                return list;
            }
            catch (Exception ex)
            {
                throw new NeoException("Error getting data from FetchRows " + (fetchSpec == null ? "null" : fetchSpec.ToString()), ex);
            }
            finally
            {
                RemoveAuditExtendedProperties();
            }
        }

        /// <summary>
        /// Returns the service's count directly; there is no stream path here and objectStore is
        /// not passed on.
        /// </summary>
        public int CountRows(IObjectStore objectStore, IFetchSpecification fetchSpec, int timeout)
        {
            try
            {
                return _sqlDataService.CountRows(fetchSpec, timeout, BuildDataStoreContext());
            }
            catch (Exception ex)
            {
                throw new NeoException("Error getting data from FetchRows " + (fetchSpec == null ? "null" : fetchSpec.ToString()), ex);
            }
            finally
            {
                RemoveAuditExtendedProperties();
            }
        }

        /// <summary>
        /// Fetches one row by primary key values and returns it as an entity loaded into os, or
        /// null when nothing is found.
        /// </summary>
        public IEntityObject FetchRow(IObjectStore os, string tableName, object[] pkvalues, object[] eMapArgs = null)
        {
            try
            {
                var em = ObjectContext.EntityMapFactory.GetMap(tableName);

                IPrmDataTableSerializer pdts = null;
                if (_bUsePrmDataStream)
                {
                    var stream = _sqlDataService.PDSFetchRow(tableName, eMapArgs, pkvalues, BuildDataStoreContext());

                    if (stream != null)
                    {
                        // This cast targets the concrete PrmDataTableSerializer, so a null stream
                        // or an object of another type leaves pdts null and the method returns
                        // null instead of throwing.
                        pdts = PDSUtility.GetObject(stream, _prmDataStreamSize) as PrmDataTableSerializer;
                    }
                }
                else
                {
                    pdts = _sqlDataService.FetchRow(tableName, eMapArgs, pkvalues, BuildDataStoreContext());
                }

                // Both a missing serializer and zero rows mean "not found" and return null.
                if (pdts == null) return null;

                // More than one row throws a NeoException, which the catch below wraps in a second
                // NeoException.
                if (pdts.RowCount == 0)
                {
                    return null;
                }

                else if (pdts.RowCount > 1)
                    throw new NeoException("Was searching by primary key and only expecting one row, but multiple rows were returned.  Table: "
                        + tableName + " PKValue: " + DataSetTracing.PrimaryKeyToString(pkvalues));

                // Exactly one row remains at this point, so the first list element is the fetched
                // entity.
                IList list = pdts.LoadIntoObjectStore(os, true, false);
                return (IEntityObject)list[0];
            }
            catch (Exception ex)
            {
                throw new NeoException("Error getting data from FetchRow " + (string.IsNullOrEmpty(tableName) ? "[unknown]" : tableName) +
                    "(" + NeoTracing.ConvertParametersToString(pkvalues, false) + ")", ex);
            }
            finally
            {
                RemoveAuditExtendedProperties();
            }
        }

        /// <summary>
        /// Sends the DataSet's changes together with any extra commands in one save; when the
        /// DataSet has no changes and there are no commands it returns null without contacting the
        /// service, but commands alone still cause a save.
        /// </summary>
        public SyncRowData SaveChanges(DataSet dataset, IDataStoreCommand[] dscs = null, ICollection<ObjectId> deleteOids = null,
            int timeout = 30, bool changesOnly = true)
        {
            // HasChanges is called before any null check, so a null DataSet throws
            // NullReferenceException here.
            if (dataset.HasChanges() == false)
            {

                if (dscs == null || dscs.Length == 0)
                {
                    return null;
                }
            }
            // Building the context first removes AuditReads and NoAudit, so those two one-shot
            // flags are not copied into the DataSet below.
            IDataStoreContext dataStoreContext = BuildDataStoreContext();
            // Remaining entries overwrite any DataSet extended properties with the same keys.
            foreach (object key in ExtendedProperties.Keys)
                dataset.ExtendedProperties[key] = ExtendedProperties[key];

            // The serializer is disposed only after the try/finally, so audit entries are cleared
            // before disposal.
            using (PrmDataSetSerializer pdss = new PrmDataSetSerializer(dataset, true))
                try
                {
                    DateTime lmDate;
                    SyncRowData syncRowData;
                    // The stream path sends the service's GetPDS result and uses pdss only for
                    // CachedTableNames afterward; timeout is passed only on the other path.
                    if (_bUsePrmDataStream)
                    {
                        var prmDataStream = _sqlDataService.GetPDS();

                        (syncRowData, lmDate) = _sqlDataService.PDSSaveChangesInDataSet(prmDataStream, dscs, dataStoreContext, _prmDataStreamSize);
                    }
                    else
                    {

                        (syncRowData, lmDate) = _sqlDataService.SaveChangesInDataSet(pdss, dscs, dataStoreContext, timeout);
                    }

                    // The server's last-modified time is written into Added and Modified rows; row
                    // states are left as they are.
                    UpdateRowValue(dataset, "LastModifiedDate", lmDate);
                    // Cached entity maps are notified only when the serializer reports at least
                    // one cached table.
                    if (pdss.CachedTableNames.Count > 0)
                    {
                        DefaultEntityMapFactory.OnCachedEntityMapChanged(pdss.CachedTableNames.ToArray());
                    }

                    return syncRowData;
                }
                finally
                {
                    // Runs whether the save succeeds or throws; save failures are not wrapped.
                    RemoveAuditExtendedProperties();
                }
        }

        /// <summary>
        /// Removes the per-call audit keys AuditDescription, AuditReads and AuditWorkstation;
        /// DefaultAuditDescription and AuditPatientUid stay for later calls.
        /// </summary>
        void RemoveAuditExtendedProperties()
        {
            if (ExtendedProperties.ContainsKey("AuditDescription"))
                ExtendedProperties.Remove("AuditDescription");
            if (ExtendedProperties.ContainsKey("AuditReads"))
                ExtendedProperties.Remove("AuditReads");    // Only applies for one transaction so remove to be safe
            if (ExtendedProperties.ContainsKey("AuditWorkstation"))
                ExtendedProperties.Remove("AuditWorkstation");
        }





        #endregion

        #region IDataStore Async Methods
        /// <summary>
        /// Async form of CountRows; the context is built before the first await, and the audit
        /// cleanup runs only after the awaited count completes or fails.
        /// </summary>
        public async Task<int> CountRowsAsync(IObjectStore objectStore, IFetchSpecification fetchSpec, int timeout)
        {
            try
            {
                int count = await _sqlDataService.CountRowsAsync(fetchSpec, timeout, BuildDataStoreContext());
                return count;
            }
            catch (Exception ex)
            {
                throw new NeoException("Error getting data from CountRowsAsync " + (fetchSpec == null ? "null" : fetchSpec.ToString()), ex);
            }
            finally
            {
                RemoveAuditExtendedProperties();
            }
        }

        /// <summary>
        /// Async form of FetchRow; "not found" returns default(T), which is null for reference
        /// types, and the same single-row rule applies.
        /// </summary>
        public async Task<T> FetchRowAsync<T>(IObjectStore os, string tableName, object[] pkvalues, object[] eMapArgs = null) where T : IEntityObject
        {

            try
            {
                var em = ObjectContext.EntityMapFactory.GetMap(tableName);
                IPrmDataTableSerializer pdts = null;

                if (_bUsePrmDataStream)
                {
                    var stream = await _sqlDataService.PDSFetchRowAsync(tableName, eMapArgs, pkvalues, BuildDataStoreContext());
                    if (stream != null)
                    {
                        pdts = PDSUtility.GetObject(stream, _prmDataStreamSize) as PrmDataTableSerializer;
                    }
                }
                else
                {
                    pdts = await _sqlDataService.FetchRowAsync(tableName, eMapArgs, pkvalues, BuildDataStoreContext());
                }

                // A stream that does not unpack to a PrmDataTableSerializer also ends here as "not
                // found".
                if (pdts == null) return default(T);

                if (pdts.RowCount == 0)
                    return default(T);

                else if (pdts.RowCount > 1)
                    throw new NeoException("Was searching by primary key and only expecting one row, but multiple rows were returned.  Table: "
                        + tableName + " PKValue: " + DataSetTracing.PrimaryKeyToString(pkvalues));

                IList list = pdts.LoadIntoObjectStore(os, true, false);
                // If the loaded entity is not a T, this cast throws InvalidCastException, which is
                // wrapped like any other failure.
                return (T)list[0];
            }
            catch (Exception ex)
            {
                throw new NeoException("Error getting data from FetchRowAsync " + (string.IsNullOrEmpty(tableName) ? "[unknown]" : tableName) +
                    "(" + NeoTracing.ConvertParametersToString(pkvalues, false) + ")", ex);
            }
            finally
            {
                RemoveAuditExtendedProperties();
            }
        }

        /// <summary>
        /// Async form of FetchRows that returns a typed list; the same stream choice, mismatch
        /// events, wrapping and audit cleanup apply.
        /// </summary>
        public async Task<IEntityObjectList<T>> FetchRowsAsync<T>(IObjectStore os, IFetchSpecification fetchSpec, bool removeRowsNotReturned, int timeout) where T : IEntityObject
        {

            try
            {
                IPrmDataSetSerializer serializer;
                if (_bUsePrmDataStream)
                {
                    var stream = await _sqlDataService.PDSFetchRowsAsync(fetchSpec, timeout, BuildDataStoreContext());
                    serializer = PDSUtility.GetObject(stream, _prmDataStreamSize) as IPrmDataSetSerializer;
                }
                else
                {
                    serializer = await _sqlDataService.FetchRowsAsync(fetchSpec, timeout, BuildDataStoreContext());
                }

                List<string> columnMismatches;
                // The untyped result is cast to IEntityObjectList<T>; if the loaded list does not
                // implement it, the cast throws and the failure is wrapped.
                IEntityObjectList<T> list = (IEntityObjectList < T >) serializer.LoadIntoObjectStore(os, removeRowsNotReturned, false, out columnMismatches);

                if (columnMismatches != null && columnMismatches.Count > 0)
                    OnColumnMismatch(fetchSpec.ToString(), columnMismatches, new StackTrace(true));
                return list;
            }
            catch (Exception ex)
            {
                throw new NeoException("Error getting data from FetchRowsAsync " + (fetchSpec == null ? "null" : fetchSpec.ToString()), ex);
            }
            finally
            {
                RemoveAuditExtendedProperties();
            }
        }

        /// <summary>
        /// Async, typed form of FetchStoredProcedure, with the same cast and error handling as
        /// FetchRowsAsync.
        /// </summary>
        public async Task<IEntityObjectList<T>> FetchStoredProcedureAsync<T>(IObjectStore os, string storedProcedure, bool useBusinessObjects = false, int timeout = -1, bool removeRowsNotReturned = false, params object[] parameters) where T : IEntityObject
        {
            try
            {
                IPrmDataSetSerializer serializer;
                if (_bUsePrmDataStream)
                {
                    var stream = await _sqlDataService.PDSFetchStoredProcedureAsync(useBusinessObjects, storedProcedure, parameters, BuildDataStoreContext(), timeout);
                    serializer = PDSUtility.GetObject(stream, _prmDataStreamSize) as IPrmDataSetSerializer;
                }
                else
                {
                    serializer = await _sqlDataService.FetchStoredProcedureAsync(useBusinessObjects, storedProcedure, parameters, BuildDataStoreContext(), timeout);
                }

                List<string> columnMismatches;
                IEntityObjectList<T> list = (IEntityObjectList < T >) serializer.LoadIntoObjectStore(os, removeRowsNotReturned, false, out columnMismatches);

                if (columnMismatches != null && columnMismatches.Count > 0)
                    OnColumnMismatch(storedProcedure, columnMismatches, new StackTrace(true));

                return list;
            }
            catch (Exception ex)
            {
                throw new NeoException("Error getting data from Stored Procedure " + storedProcedure + "(" + NeoTracing.ConvertParametersToString(parameters, true) + ")", ex);
            }
            finally
            {
                RemoveAuditExtendedProperties();
            }
        }

        /// <summary>
        /// Async form of ExecuteNonQuery with the same three-attempt deadlock retry; the duration
        /// in the returned tuple is discarded.
        /// </summary>
        public async Task<int> ExecuteNonQueryAsync(params IDataStoreCommand[] dscs)
        {
            for (int retryCount = 0; retryCount <= cMaxRetry; retryCount++)
            {
                try
                {
                    var (count, duration) = await _sqlDataService.ExecuteNonQueryAsync(dscs, BuildDataStoreContext());

                    return count;
                }
                catch (NeoException e)
                {
                    if (retryCount < cMaxRetry && ExceptionProcessor.IsSqlDeadlock(e))
                    {
                        continue;
                    }
                    throw;
                }
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Same retry pattern as ExecuteScalar, but the result is unboxed to T after it arrives.
        /// </summary>
        public async Task<T> ExecuteScalarAsync<T>(IDataStoreCommand dsc)
        {
            for (int retryCount = 0; retryCount <= cMaxRetry; retryCount++)
            {
                try
                {
                    var (value, duration) = await _sqlDataService.ExecuteScalarAsync(dsc, BuildDataStoreContext());
                    // Unboxing needs the exact type: a boxed long with T = int throws
                    // InvalidCastException, and null with a non-nullable value type throws
                    // NullReferenceException; neither is a NeoException, so neither is retried.
                    return (T)value;
                }
                catch (NeoException e)
                {
                    if (retryCount < cMaxRetry && ExceptionProcessor.IsSqlDeadlock(e))
                    {
                        continue;
                    }
                    throw;
                }
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Async form of SaveChanges with the same early null return, property copy,
        /// LastModifiedDate stamp and cache notification, awaiting the service's save.
        /// </summary>
        public async Task<SyncRowData> SaveChangesAsync(DataSet dataset, IDataStoreCommand[] dscs = null, ICollection<ObjectId> deleteOids = null,
                                                                int timeout = 30, bool changesOnly = true)
        {
            if (dataset.HasChanges() == false)
            {

                if (dscs == null || dscs.Length == 0)
                {
                    return null;
                }
            }
            // As in SaveChanges, AuditReads and NoAudit are consumed here and so never reach the
            // DataSet's extended properties.
            IDataStoreContext dataStoreContext = BuildDataStoreContext();
            foreach (object key in ExtendedProperties.Keys)
                dataset.ExtendedProperties[key] = ExtendedProperties[key];

            using (PrmDataSetSerializer pdss = new PrmDataSetSerializer(dataset, true))
                try
                {
                    DateTime lmDate;
                    SyncRowData syncRowData;
                    if (_bUsePrmDataStream)
                    {
                        var prmDataStream = _sqlDataService.GetPDS();
                        (syncRowData, lmDate) = await _sqlDataService.PDSSaveChangesInDataSetAsync(prmDataStream, dscs, dataStoreContext, _prmDataStreamSize);
                    }
                    else
                    {
                        (syncRowData, lmDate) = await _sqlDataService.SaveChangesInDataSetAsync(pdss, dscs, dataStoreContext, timeout);
                    }

                    // Runs only after the awaited save returns its sync data and timestamp; a
                    // failed save skips the stamp and the cache notification.
                    UpdateRowValue(dataset, "LastModifiedDate", lmDate);
                    if (pdss.CachedTableNames.Count > 0)
                    {
                        DefaultEntityMapFactory.OnCachedEntityMapChanged(pdss.CachedTableNames.ToArray());
                    }

                    return syncRowData;
                }
                finally
                {
                    RemoveAuditExtendedProperties();
                }
        }
        #endregion

    }

}
