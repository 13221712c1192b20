/*
 * Serves change-tracked SQL Server rows to a replicating client in bounded batches. Initialize
 * opens a connection and returns the database's change-tracking version. Repeated
 * GetCacheTableData calls then walk the cache tables, choose a full copy or an incremental
 * CHANGETABLE read per table, and collect keys of changed rows. GetDataRow loads the full columns
 * for those keys in XML-parameter batches. Because the instance lives per session, the table
 * position, open reader, connection and pending keys survive between calls. GetChanges,
 * GetFilterRows and GetViews are one-shot alternatives, and the nested classes carry request and
 * result data with a hand-written serialization order.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Text;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using Neo.Core;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;
using System.Linq;
using ApplicationServer.Interfaces;
using FastSerializer;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.DB;
using cyviRix.Framework.Security;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Service;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Xml;

namespace cyviRix.FrameworkBO.Replication
{
    /// <summary>
    /// One instance lives for a whole service session, so the fields below carry the replication
    /// cursor from Initialize through every later GetCacheTableData call until Dispose.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ClientCacheManager : IClientCacheManager, IDisposable
    {
        #region embedded classes

        /// <summary>
        /// Describes one table a client wants synchronised: its name, the version it last synced
        /// to, an optional parent filter or child tables, and options that shape the generated SQL.
        /// The lists are never null after any constructor, so HasComputedColumn and
        /// HasChangeContextToExclude only have to test Count. Custom ISerializable code writes
        /// every field with FastSerializer in a fixed order.
        /// </summary>
        [Serializable]
        public class CacheTable : ISerializable, ICacheTable
        {
            protected string tableName;
            /// <summary>
            /// Stays null unless the full constructor supplies a value; GenerateSqlCommandText adds
            /// a sync-version filter only when it is set.
            /// </summary>
            protected long? _sync_version;
            /// <summary>
            /// Compared in NeedsFullSync with the table's minimum valid change-tracking version to
            /// decide on a full copy.
            /// </summary>
            protected long last_sync_version;
            protected string filterColumn;
            protected string filterName;
            protected List<string> childTables;
            protected bool required;
            protected List<string> _changeContextToExclude;
            protected List<string> _computedColumns;
            protected string _joinContext;
            protected object _lastCopiedObject;
            private long? _lastCopiedObjectSync_Version;
            protected DateTime? _lastCopiedObjectModifiedDate;
            protected DateTime? _lastSyncDate;
            protected DateTime? _lastSystemDataSyncDate;
            /// <summary>
            /// Null means no query hint option; the full constructor never stores
            /// SqlQueryOptimize.None here.
            /// </summary>
            protected SqlQueryOptimize? _SqlQueryOptimizeOption;

            /// <summary>
            /// Base constructor that every other one chains to: it creates empty lists so later
            /// code can add to them without null checks, and leaves filterColumn, filterName and
            /// required at null, null and false.
            /// </summary>
            public CacheTable(string tableName, long last_sync_version)
            {
                childTables = new List<string>();
                this.tableName = tableName;
                this.last_sync_version = last_sync_version;
                _changeContextToExclude = new List<string>();
                _computedColumns = new List<string>();
                _joinContext = string.Empty;
                _sync_version = null;
                _lastCopiedObject = null;
                _lastCopiedObjectSync_Version = null;
                _lastCopiedObjectModifiedDate = null;
                _lastSyncDate = null;
                _lastSystemDataSyncDate = null;
                _SqlQueryOptimizeOption = null;
            }

            /// <summary>
            /// For a table filtered by a parent: filterName is the key looked up in parentObjects,
            /// and filterColumn is the column compared with those values in the WHERE clause.
            /// </summary>
            public CacheTable(string tableName, long last_sync_version, string filterColumn, string filterName, bool required)
                : this(tableName, last_sync_version)
            {
                this.filterColumn = filterColumn;
                this.filterName = filterName;
                this.required = required;
            }

            /// <summary>
            /// For a table selected through one child table; GenerateSqlCommandText then keeps only
            /// rows whose key appears in that child's primary key column.
            /// </summary>
            public CacheTable(string tableName, long last_sync_version, string childTable)
                : this(tableName, last_sync_version)
            {
                childTables.Add(childTable);
            }

            /// <summary>
            /// Full constructor; sync_version is always stored, even when it is zero, because the
            /// parameter is not nullable.
            /// </summary>
            public CacheTable(string tableName, long last_sync_version, string filterColumn, string filterName, bool required,
                List<string> changeContextToExclude, List<string> computedColumns, string joinContext, long sync_version,
                object lastCopiedObject = null, DateTime? lastSyncDate = null, DateTime? lastSystemDataSyncDate = null,
                long? lastCopiedObjectSync_Version = null, DateTime? lastCopiedObjectModifiedDate = null, SqlQueryOptimize? queryOptimizeOption = null)
                : this(tableName, last_sync_version, filterColumn, filterName, required)
            {
                _sync_version = sync_version;
                _joinContext = joinContext;
                _lastCopiedObject = lastCopiedObject;
                _lastSyncDate = lastSyncDate;
                _lastSystemDataSyncDate = lastSystemDataSyncDate;
                _lastCopiedObjectSync_Version = lastCopiedObjectSync_Version;
                _lastCopiedObjectModifiedDate = lastCopiedObjectModifiedDate;

                // SqlQueryOptimize.None is folded into null, so QueryOptimizeOption is either null
                // or a real option; passing None leaves the field null and its serialized presence
                // flag false.
                if (queryOptimizeOption != null && queryOptimizeOption != SqlQueryOptimize.None)
                {
                    _SqlQueryOptimizeOption = queryOptimizeOption;
                }

                // Items are copied into the list built by the base constructor and duplicates are
                // dropped, so ["a","a","b"] becomes ["a","b"]; the caller's list itself is not
                // kept.
                if (changeContextToExclude != null)
                {
                    changeContextToExclude.Distinct().ToList().ForEach(item =>
                    {
                        if (!_changeContextToExclude.Exists(s => s.Equals(item)))
                        {
                            _changeContextToExclude.Add(item);
                        }
                    });
                }

                // Same de-duplicating copy for computed columns; a null argument leaves the empty
                // list from the base constructor.
                if (computedColumns != null)
                {
                    computedColumns.Distinct().ToList().ForEach(item =>
                    {
                        if (!_computedColumns.Exists(s => s.Equals(item)))
                        {
                            _computedColumns.Add(item);
                        }
                    });
                }
            }

            #region ICacheTable Members

            public string TableName
            {
                get
                {
                    return tableName;
                }
            }

            public long Last_Sync_Version
            {
                get
                {
                    return last_sync_version;
                }
            }

            public string FilterColumn
            {
                get
                {
                    return filterColumn;
                }
            }

            public string FilterName
            {
                get
                {
                    return filterName;
                }
            }

            public List<string> ChildTables
            {
                get
                {
                    return childTables;
                }
            }

            public bool Required
            {
                get
                {
                    return required;
                }
            }

            /// <summary>
            /// Change Context to be excluded from the result set.
            /// </summary>
            public List<string> ChangeContextToExclude
            {
                get
                {
                    return _changeContextToExclude;
                }
            }

            public List<string> ComputedColumns
            {
                get
                {
                    return _computedColumns;
                }
            }

            public string JoinContext // For selecting pertinent rows from JOINED table(s)
            {
                get
                {
                    return _joinContext;
                }
            }

            public bool HasComputedColumn
            {
                get
                {
                    return _computedColumns != null && _computedColumns.Count() > 0;
                }
            }

            public bool HasChangeContextToExclude
            {
                get
                {
                    return _changeContextToExclude != null && _changeContextToExclude.Count() > 0;
                }
            }

            public bool HasJoinContext
            {
                get
                {
                    return !string.IsNullOrEmpty(_joinContext);
                }
            }

            public long? Sync_Version
            {
                get
                {
                    return _sync_version;
                }
            }

            /// <summary>
            /// Short tagged text used when a table is concatenated into an error message; for table
            /// Orders, required, version 42 it gives
            /// &lt;table&gt;Orders&lt;/table&gt;&lt;required&gt;True&lt;/required&gt;&lt;last_sync_version&gt;42&lt;/last_sync_version&gt;.
            /// </summary>
            public override string ToString()
            {
                return "<table>" + tableName + "</table>" +
                    "<required>" + required.ToString() + "</required>" +
                    "<last_sync_version>" + last_sync_version.ToString() + "</last_sync_version>";
            }

            #region IfromSystemDataCacheTable Members

            public object LastCopiedObject
            {
                get
                {
                    return _lastCopiedObject;
                }
            }

            public DateTime? LastSyncDate
            {
                get
                {
                    return _lastSyncDate;
                }
            }

            public DateTime? LastSystemDataSyncDate
            {
                get
                {
                    return _lastSystemDataSyncDate;
                }
            }

            public long? LastCopiedObjectSync_Version
            {
                get
                {
                    return _lastCopiedObjectSync_Version;
                }
            }

            public DateTime? LastCopiedObjectModifiedDate
            {
                get
                {
                    return _lastCopiedObjectModifiedDate;
                }
            }

            public SqlQueryOptimize? QueryOptimizeOption
            {
                get
                {
                    return _SqlQueryOptimizeOption;
                }
            }

            #endregion

            #endregion

            #region ISerializable Members

            /// <summary>
            /// Deserialization constructor: it reads exactly the sequence GetObjectData writes, so
            /// a field added or moved must change both methods at the same place, or every later
            /// value is read from the wrong position.
            /// </summary>
            public CacheTable(SerializationInfo info, StreamingContext context)
            {
                using (SerializationReader reader = SerializationReader.GetReader(info))
                {
                    tableName = reader.ReadString();
                    last_sync_version = reader.ReadInt64();
                    filterColumn = reader.ReadString();
                    filterName = reader.ReadString();
                    required = reader.ReadBoolean();

                    // Each list is preceded by its count, which also presets the capacity; an
                    // empty list travels as count 0 followed by nothing.
                    Int32 count = reader.ReadInt32();
                    childTables = new List<string>(count);
                    for (int idx = 0; idx < count; ++idx)
                    {
                        childTables.Add(reader.ReadString());
                    }

                    count = reader.ReadInt32();
                    _changeContextToExclude = new List<string>(count);
                    for (int idx = 0; idx < count; ++idx)
                    {
                        _changeContextToExclude.Add(reader.ReadString());
                    }

                    count = reader.ReadInt32();
                    _computedColumns = new List<string>(count);
                    for (int idx = 0; idx < count; ++idx)
                    {
                        _computedColumns.Add(reader.ReadString());
                    }

                    _joinContext = reader.ReadString();

                    // Every optional value is preceded by a bool presence flag; false means
                    // nothing more was written for it and the field is set to null.
                    bool hasValues = reader.ReadBoolean();

                    if (hasValues)
                    {
                        _sync_version = reader.ReadInt64();
                    }
                    else
                    {
                        _sync_version = null;
                    }

                    hasValues = reader.ReadBoolean();
                    if (hasValues)
                    {
                        _lastCopiedObject = reader.ReadObject();
                    }
                    else
                    {
                        _lastCopiedObject = null;
                    }

                    hasValues = reader.ReadBoolean();
                    if (hasValues)
                    {
                        _lastSyncDate = reader.ReadDateTime();
                    }
                    else
                    {
                        _lastSyncDate = null;
                    }

                    hasValues = reader.ReadBoolean();
                    if (hasValues)
                    {
                        _lastSystemDataSyncDate = reader.ReadDateTime();
                    }
                    else
                    {
                        _lastSystemDataSyncDate = null;
                    }

                    hasValues = reader.ReadBoolean();
                    if (hasValues)
                    {
                        _lastCopiedObjectSync_Version = reader.ReadInt64();
                    }
                    else
                    {
                        _lastCopiedObjectSync_Version = null;
                    }

                    hasValues = reader.ReadBoolean();
                    if (hasValues)
                    {
                        _lastCopiedObjectModifiedDate = reader.ReadDateTime();
                    }
                    else
                    {
                        _lastCopiedObjectModifiedDate = null;
                    }

                    hasValues = reader.ReadBoolean();
                    if (hasValues)
                    {
                        // The option travels as an Int16 and is cast back to the enum.
                        _SqlQueryOptimizeOption = (SqlQueryOptimize)reader.ReadInt16();
                    }
                    else
                    {
                        _SqlQueryOptimizeOption = null;
                    }
                }
            }

            #region ISerializable Members

            /// <summary>
            /// Writes the fields in the order the deserialization constructor reads them, then
            /// hands the buffer to the SerializationInfo through AddToInfo.
            /// </summary>
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                using (SerializationWriter writer = SerializationWriter.GetWriter())
                {
                    writer.Write(tableName);
                    writer.Write(last_sync_version);
                    writer.Write(filterColumn);
                    writer.Write(filterName);
                    writer.Write(required);

                    // Lists go out count first and then item by item; the constructors never leave
                    // these lists null, so Count is always available here.
                    writer.Write(childTables.Count);
                    foreach (string childTable in childTables)
                    {
                        writer.Write(childTable);
                    }

                    writer.Write(_changeContextToExclude.Count);
                    foreach (string value in _changeContextToExclude)
                    {
                        writer.Write(value);
                    }

                    writer.Write(_computedColumns.Count);
                    foreach (string value in _computedColumns)
                    {
                        writer.Write(value);
                    }

                    writer.Write(_joinContext);

                    // For each nullable, the HasValue flag is written first and the value only
                    // when present; a null _lastSyncDate adds one false and no date.
                    writer.Write(_sync_version.HasValue);
                    if (_sync_version.HasValue)
                    {
                        writer.Write(_sync_version.Value);
                    }

                    writer.Write(_lastCopiedObject != null);
                    if (_lastCopiedObject != null)
                    {
                        writer.WriteObject(_lastCopiedObject);
                    }

                    writer.Write(_lastSyncDate.HasValue);
                    if (_lastSyncDate.HasValue)
                    {
                        writer.Write(_lastSyncDate.Value);
                    }

                    writer.Write(_lastSystemDataSyncDate.HasValue);
                    if (_lastSystemDataSyncDate.HasValue)
                    {
                        writer.Write(_lastSystemDataSyncDate.Value);
                    }

                    writer.Write(_lastCopiedObjectSync_Version.HasValue);
                    if (_lastCopiedObjectSync_Version.HasValue)
                    {
                        writer.Write(_lastCopiedObjectSync_Version.Value);
                    }

                    writer.Write(_lastCopiedObjectModifiedDate.HasValue);
                    if (_lastCopiedObjectModifiedDate.HasValue)
                    {
                        writer.Write(_lastCopiedObjectModifiedDate.Value);
                    }

                    writer.Write(_SqlQueryOptimizeOption.HasValue);
                    if (_SqlQueryOptimizeOption.HasValue)
                    {
                        writer.Write((Int16)_SqlQueryOptimizeOption.Value);
                    }

                    writer.AddToInfo(info);
                }
            }

            #endregion

            #endregion
        }

        /// <summary>
        /// Result for one table in one GetCacheTableData call: whether the rows came from a full
        /// copy, whether the table has child tables (hasCachedObjects), and the change rows
        /// gathered so far. Complete is set only when the table's reader runs out, so a table split
        /// across calls appears in several results with Complete false in all but the last.
        /// </summary>
        [Serializable]
        public class CacheTableValues : ISerializable, ICacheTableValues
        {
            protected string tableName;
            protected bool fullSync;
            protected List<IChangeValues> values;
            protected bool complete;
            protected bool required;
            protected bool hasCachedObjects;

            /// <summary>
            /// complete starts false and is set later by GetCacheTableData once the table has no
            /// more rows.
            /// </summary>
            public CacheTableValues(string tableName, bool fullSync, bool required, bool hasCachedObjects)
            {
                this.tableName = tableName;
                this.fullSync = fullSync;
                this.required = required;
                this.hasCachedObjects = hasCachedObjects;
                values = new List<IChangeValues>();
            }

            #region ICacheTableValues Members

            public string TableName
            {
                get { return tableName; }
            }

            public List<IChangeValues> Values
            {
                get { return values; }
            }

            public bool Complete
            {
                get { return complete; }
                set { complete = value; }
            }

            public bool FullSync
            {
                get { return fullSync; }
            }

            public bool Required
            {
                get { return required; }
            }

            public bool HasCachedObjects
            {
                get { return hasCachedObjects; }
            }

            public override string ToString()
            {
                return "<tablename>" + tableName + "</tablename>" +
                    "<fullsync>" + fullSync.ToString() + "</fullsync>" +
                    "<complete>" + complete.ToString() + "</complete>";
            }

            #endregion

            #region ISerializable Members

            /// <summary>
            /// Reads the header flags and then each change row: the operation as an Int16, the
            /// context, a presence flag and optional version, then a counted array of column
            /// values, rebuilt as ChangeValues.
            /// </summary>
            public CacheTableValues(SerializationInfo info, StreamingContext context)
            {
                using (SerializationReader reader = SerializationReader.GetReader(info))
                {
                    tableName = reader.ReadString();
                    fullSync = reader.ReadBoolean();
                    complete = reader.ReadBoolean();
                    required = reader.ReadBoolean();
                    hasCachedObjects = reader.ReadBoolean();

                    int count = reader.ReadInt32();
                    values = new List<IChangeValues>(count);
                    for (int idx = 0; idx < count; ++idx)
                    {
                        ChangeValueOperations operation = (ChangeValueOperations)reader.ReadInt16();
                        string changeContext = reader.ReadString();
                        bool hasChangeVersion = reader.ReadBoolean();

                        long? changeVersion;

                        if (hasChangeVersion)
                        {
                            changeVersion = reader.ReadInt64();
                        }
                        else
                        {
                            changeVersion = null;
                        }

                        int valueCount = reader.ReadInt32();

                        object[] columnValues = new object[valueCount];
                        for (int valueIdx = 0; valueIdx < valueCount; ++valueIdx)
                        {
                            columnValues[valueIdx] = reader.ReadObject();
                        }
                        values.Add(new ChangeValues(operation, columnValues, changeContext, changeVersion));
                    }
                }
            }

            #region ISerializable Members

            /// <summary>
            /// Mirror of the deserialization constructor; the two must agree field for field and
            /// row for row.
            /// </summary>
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                using (SerializationWriter writer = SerializationWriter.GetWriter())
                {
                    writer.Write(tableName);
                    writer.Write(fullSync);
                    writer.Write(complete);
                    writer.Write(required);
                    writer.Write(hasCachedObjects);

                    writer.Write(values.Count);
                    foreach (IChangeValues changeValues in values)
                    {
                        writer.Write((Int16)changeValues.Operation);
                        writer.Write(changeValues.ChangeContext);
                        writer.Write(changeValues.ChangeVersion.HasValue);
                        if (changeValues.ChangeVersion.HasValue)
                        {
                            writer.Write(changeValues.ChangeVersion.Value);
                        }
                        // Delete rows reach this point with only the key slot filled and every
                        // other slot null, because GetCacheTableData adds them without loading
                        // columns.
                        writer.Write(changeValues.Values.Length);
                        foreach (object value in changeValues.Values)
                        {
                            writer.WriteObject(value);
                        }
                    }

                    writer.AddToInfo(info);
                }
            }

            #endregion

            #endregion
        }

        /// <summary>
        /// One changed row: its operation, its column values in the configured column order, and
        /// the change-tracking context and version. The array is stored by reference, so GetDataRow
        /// writes columns into the same array that is later serialized.
        /// </summary>
        public class ChangeValues : IChangeValues
        {
            protected ChangeValueOperations operation;
            protected object[] values;
            protected string changeContext;
            protected long? changeVersion;

            public ChangeValues(ChangeValueOperations operation, object[] values, string changeContext, long? changeVersion)
            {
                this.operation = operation;
                this.values = values;
                this.changeContext = changeContext;
                this.changeVersion = changeVersion;
            }

            #region IChangeValues Members

            public ChangeValueOperations Operation
            {
                get { return operation; }
            }

            public object[] Values
            {
                get { return values; }
            }

            public override string ToString()
            {
                return @"<changevalues operation=""" + operation.ToString() + @""" />";
            }

            public string ChangeContext
            {
                get
                {
                    return changeContext;
                }
            }

            public long? ChangeVersion
            {
                get
                {
                    return changeVersion;
                }
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Tables passed to Initialize, processed in array order using index.
        /// </summary>
        protected ICacheTable[] cacheTables;
        /// <summary>
        /// Parent key lists by filter name; GenerateSqlCommandText throws when a filtered table's
        /// FilterName has no entry here.
        /// </summary>
        protected Dictionary<string, List<object>> parentObjects;
        protected IDBContext context;
        protected string machineName;
        /// <summary>
        /// Position of the table currently being read; it persists between GetCacheTableData calls
        /// and advances only when that table's reader runs dry.
        /// </summary>
        protected int index;
        protected long current_sync_version;
        /// <summary>
        /// Null means the full-or-incremental choice is not yet made for the table at index; it is
        /// cleared when a table finishes and kept while one table spans several calls.
        /// </summary>
        protected bool? fullSync;
        /// <summary>
        /// Session connection; GetCacheTableData closes it after each finished table and reopens it
        /// for the next query.
        /// </summary>
        protected SqlConnection connection;
        /// <summary>
        /// Reader left open between calls while a table still has rows; null means the next table's
        /// query has to be run.
        /// </summary>
        protected SqlDataReader reader;
        /// <summary>
        /// Default for MaxRows when no positive value was set.
        /// </summary>
        private const int recordWindow = 5000;
        /// <summary>
        /// Highest number of tables started in a single GetCacheTableData call.
        /// </summary>
        private const int tableWindow = 50;
        /// <summary>
        /// Returned by GetCurrentSyncVersion when the version query yields no row.
        /// </summary>
        private const long _initialSyncVersion = -1;
        /// <summary>
        /// Raw value from SetMaxRows; always read through MaxRows, which replaces null or
        /// non-positive values with recordWindow.
        /// </summary>
        protected int? _maxRows;
        /// <summary>
        /// better slected column and not field with large data
        /// </summary>
        protected int? _maxRowToFetchFromSql;
        /// <summary>
        /// To be able to avoid having call of large field like Binary or XML type for a query in batch mode
        /// </summary>
        protected TableSelectInfos _tableSelectInfos;

        /// <summary>
        /// Parameterless so the service host can create the per-session instance; all setup happens
        /// in Initialize.
        /// </summary>
        public ClientCacheManager()
        {
        }

        #region IClientCacheManager Members - Normal Replication

        /// <summary>
        /// Must run before GetCacheTableData. It resets the cursor to the first table, drops any
        /// reader, connection and pending keys left from an earlier run in this session, opens a
        /// fresh connection and returns the current change-tracking version.
        /// </summary>
        public long Initialize(IDBContext context, string machineName, ICacheTable[] cacheTables, Dictionary<string, List<object>> parentObjects)
        {
            SecurityManager.VerifyAuthenticated();

            //Start Local Tracking Guid
            Guid key = TaskManager.BeginTask(GetType(), context, machineName);
            try
            {
                this.context = context;
                this.machineName = machineName;
                this.cacheTables = cacheTables;
                this.parentObjects = parentObjects;

                // fullSync back to null forces NeedsFullSync for the first table; the old reader
                // and connection are disposed before the fields are reused so nothing from a
                // previous run stays open.
                index = 0;
                fullSync = null;
                DisposeTableSelectInfos();
                DisposeReader();
                DisposeConnection();
                _tableSelectInfos = new TableSelectInfos();

                // Normally connecting to context.Database, but if database per table then this same database will not be used for 
                // any table selects since its not contained in the DBBindingList
                string connectionString = GetConnectionString(context, cacheTables);
                connection = new SqlConnection(connectionString);
                try
                {
                    // A connect failure is rewrapped with the server and database names, and the
                    // outer catch then releases the new state before rethrowing.
                    connection.Open();
                }
                catch (Exception ex)
                {
                    throw new Exception("Failed to connect to server=" + context.Server + ", database=" + context.Database +
                        "\r\n", ex);
                }
                // CHANGE_TRACKING_CURRENT_VERSION is read on the new connection and kept in
                // current_sync_version.
                current_sync_version = GetCurrentSyncVersion(connection, this.cacheTables);
                return current_sync_version;
            }
            catch
            {
                // Any failure releases everything opened so far and rethrows the original
                // exception.
                DisposeTableSelectInfos();
                DisposeReader();
                DisposeConnection();
                throw;
            }
            finally
            {
                // The tracking task ends whether Initialize succeeded or failed.
                TaskManager.EndTask(key);
            }
        }

        /// <summary>
        /// Returns one batch per call: false means tables or rows remain and the method must be
        /// called again, true means every table has been read. Each call builds fresh
        /// CacheTableValues for the tables it touches, collects keys and operations from the change
        /// script, and ends with GetDataRow loading full columns for non-delete rows. Reader, index
        /// and fullSync persist on the instance, so one table can continue across calls.
        /// </summary>
        public bool GetCacheTableData(out List<ICacheTableValues> ctvs)
        {
            SecurityManager.VerifyAuthenticated();

            //Start Local Tracking Guid
            Guid key = TaskManager.BeginTask(GetType(), context, machineName);
            try
            {
                // cacheTables is set only by Initialize, so null here means Initialize never ran
                // in this session.
                if (cacheTables == null)
                {
                    throw new DeveloperException("You must call Initialize first");
                }

                ctvs = new List<ICacheTableValues>();
                CacheTableValues ctv = null;

                // rowCount counts loop passes rather than rows: each successful Read and each
                // end-of-table pass uses one. With MaxRows 5000, a three-row table uses four
                // passes (three reads and one failed Read), leaving 4996 for later tables.
                // tableIdx limits how many tables are started per call to tableWindow, 50.
                for (int tableIdx = 0, rowCount = 0; rowCount < MaxRows && tableIdx < tableWindow; rowCount++)
                {
                    // ctv is null at the start of every call and after each finished table; when a
                    // call resumes mid-table, the new ctv carries the same table name and the kept
                    // fullSync value.
                    if (ctv == null)
                    {
                        // Past the last table: load columns for the keys this call gathered, drop
                        // TableSelectInfos even if that load fails, and report that everything has
                        // been read.
                        if (index >= cacheTables.Length)
                        {
                            // We're done: even if we break out early, we can always return a values value in a
                            // subsequent call to get the next block
                            try
                            {
                                GetDataRow(ctvs);
                            }
                            finally
                            {
                                DisposeTableSelectInfos();
                            }
                            return true;
                        }
                        ICacheTable ct = cacheTables[index];
                        // NeedsFullSync runs only when a table is first started; a resumed table
                        // reuses the earlier decision, so a table never switches between full and
                        // incremental reading halfway through.
                        if (!fullSync.HasValue)
                        {
                            fullSync = NeedsFullSync(ct);
                            // hasCachedObjects is true only when the table lists at least one
                            // child table.
                            ctv = new CacheTableValues(ct.TableName, fullSync.Value, ct.Required, ct.ChildTables != null && ct.ChildTables.Count > 0);
                        }
                        else
                        {
                            ctv = new CacheTableValues(ct.TableName, fullSync.HasValue && fullSync.Value, ct.Required, ct.ChildTables != null && ct.ChildTables.Count > 0);
                        }
                        ctvs.Add(ctv);
                        tableIdx++;
                    }
                    // A null reader means the query for the table at index has not run yet, either
                    // because this is a new table or because the previous one just finished.
                    if (reader == null)
                    {
                        ICacheTable cacheTable = cacheTables[index];
                        // The table is registered in TableSelectInfos with its computed columns,
                        // and the matching entry is fetched to record whether the result carries a
                        // LimitContentSize column.
                        _tableSelectInfos.Add(cacheTable.TableName, cacheTable.ComputedColumns);
                        var tableSelectInfo = _tableSelectInfos.Find(s => s.TableName.Equals(cacheTable.TableName));

                        using (SqlCommand command = GenerateSqlCommandText(cacheTable, fullSync.Value, parentObjects))
                        {
                            try
                            {
                                // The connection is closed after each finished table, so it is
                                // reopened here with the same connection-string rule Initialize
                                // used.
                                if (connection == null)
                                {
                                    connection = new SqlConnection(GetConnectionString(context, cacheTables));
                                    connection.Open();
                                }
                                command.Connection = connection;
                                // 1800 seconds, the timeout used by every command in this class.
                                command.CommandTimeout = 1800;
                                // The reader stays open after this call returns, so the next
                                // GetCacheTableData continues from the same row.
                                reader = command.ExecuteReader(CommandBehavior.SingleResult);

                                // GetOrdinal throws IndexOutOfRangeException for an unknown
                                // column; that exception is swallowed and the flag stays unset. An
                                // empty result skips the probe entirely.
                                if (reader.HasRows)
                                {
                                    try
                                    {
                                        reader.GetOrdinal("LimitContentSize");
                                        tableSelectInfo.HasLimitContentSizeColumn = true;
                                    }
                                    catch (IndexOutOfRangeException)
                                    {
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // The command is cancelled and the reader dropped before
                                // rethrowing with the table and full SQL text in the message; the
                                // outer catch then releases the connection and TableSelectInfos as
                                // well.
                                if (command != null)
                                {
                                    try
                                    {
                                        command.Cancel();
                                    }
                                    catch
                                    { }
                                }
                                DisposeReader();
                                throw new ApplicationException("Error retrieve cache data from " + cacheTable + " with command " + command.CommandText, ex);
                            }
                        }
                    }
                    // A failed Read ends the table: reader and connection are released, its result
                    // is marked Complete, fullSync is cleared and index moves to the next table.
                    // The continue still runs rowCount++.
                    if (!reader.Read())
                    {
                        // out of changes
                        DisposeReader();
                        DisposeConnection();
                        ctv.Complete = true;
                        ctv = null;
                        fullSync = null;
                        index++;
                        continue;
                    }
                    ChangeValueOperations operation = ChangeValueOperations.Insert;
                    string changeContext = "";
                    long? changeVersion = null;
                    int idx;
                    // Full copies have no change-tracking columns, so their rows stay Insert with
                    // an empty context and no version.
                    if (fullSync.Value == false)
                    {
                        // Retrieve operation change
                        idx = reader.GetOrdinal("SYS_CHANGE_OPERATION");
                        // Any code other than U or D, such as I, keeps the Insert default.
                        switch (reader.GetString(idx))
                        {
                            case "U":
                                operation = ChangeValueOperations.Update;
                                break;
                            case "D":
                                operation = ChangeValueOperations.Delete;
                                break;
                        }
                        // Retrieve change context
                        idx = reader.GetOrdinal("SYS_CHANGE_CONTEXT");
                        // The context may arrive as binary; BytesToString turns bytes into ASCII
                        // text.
                        if (!reader.IsDBNull(idx))
                        {
                            changeContext = BytesToString(reader, idx);
                        }
                        idx = reader.GetOrdinal("SYS_CHANGE_VERSION");
                        if (!reader.IsDBNull(idx))
                        {
                            changeVersion = reader.GetInt64(idx);
                        }
                    }
                    // Only the first key column is read. The key goes to its own ordinal in an
                    // array sized to the table's column count, so key ordinal 0 in a 12-column
                    // table gives [key, null, ..., null].
                    List<string> primaryKeyColumns = ReplicationConfigUtil.GetPrimaryKeyColumns(ctv.TableName); //All Key columns have same value
                    int keyValueColumnIdx = ReplicationConfigUtil.GetPropertyOrdinal(ctv.TableName, primaryKeyColumns[0]);
                    idx = reader.GetOrdinal(primaryKeyColumns[0]);
                    object keyValue = reader.GetValue(idx);
                    object[] values = new object[ReplicationConfigUtil.ColumnsLength(ctv.TableName)];
                    values[keyValueColumnIdx] = keyValue;
                    ChangeValues cv = new ChangeValues(operation, values, changeContext, changeVersion);
                    // A deleted row has no base-table values to load, so it goes straight into the
                    // result with only its key; inserts and updates are parked in TableSelectInfos
                    // until GetDataRow fills their columns.
                    if (ChangeValueOperations.Delete == operation)
                    {
                        // Add Deleted rows directly
                        ctv.Values.Add(cv);
                    }
                    else
                    {
                        // Keep row
                        //add a key for safe used of predicate.
                        bool hasLimitContentSizeColumn = false;
                        var tsi = _tableSelectInfos.Find(s => s.TableName.Equals(ctv.TableName));
                        // The per-row LimitContentSize value is read only when the probe found the
                        // column; a non-zero int marks the row, while DBNull, zero or a non-int
                        // value leaves it false. A value of 1 gives true, 0 gives false.
                        if (tsi.HasLimitContentSizeColumn.HasValue)
                        {
                            if (tsi.HasLimitContentSizeColumn.Value)
                            {
                                idx = reader.GetOrdinal("LimitContentSize");
                                if (!reader.IsDBNull(idx))
                                {
                                    object value = reader.GetValue(idx);
                                    hasLimitContentSizeColumn = value is int ? ((int)value == 0 ? false : true) : false;
                                }
                            }
                        }
                        // Parked rows are keyed by their primary key value; GetDataRow later
                        // matches returned rows to these ChangeValues by the same value.
                        tsi.Add(keyValue, hasLimitContentSizeColumn, cv);
                    }
                }

                // We're done: return all changes we found
                GetDataRow(ctvs);
                // false tells the caller that more remains; reader, index and fullSync stay in
                // place for the next call.
                return false;
            }
            catch
            {
                // On any failure the reader, connection and pending keys are released before
                // rethrowing; Initialize rebuilds them.
                DisposeTableSelectInfos();
                DisposeReader();
                DisposeConnection();
                throw;
            }
            finally
            {
                TaskManager.EndTask(key);
            }
        }

        // Returns a dictionary of <tablename, view SQL> for a table/view
        public Dictionary<string, string> GetViews(IDBContext context, string machineName, string[] views)
        {
            SecurityManager.VerifyAuthenticated();

            //Start Local Tracking Guid
            Guid key = TaskManager.BeginTask(GetType(), context, machineName);
            try
            {
                // Each view is read with sp_helptext, which returns the definition as rows of
                // text. Rows up to and including the one containing CREATE VIEW are skipped, later
                // rows starting with AS are dropped, the rest are joined, and every dbo. prefix is
                // removed. Rows CREATE VIEW v, AS, SELECT a FROM dbo.T give SELECT a FROM T.
                Dictionary<string, string> result = new Dictionary<string, string>();
                using (DataSet ds = new DataSet())
                {
                    // Uses the context database directly, not the per-table database rule used by
                    // replication.
                    using (SqlConnection connection = new SqlConnection(SqlLib.GetConnectionString(context.Server, context.Database, null)))
                    {
                        connection.Open();

                        foreach (string viewName in views)
                        {
                            using (SqlCommand cmd = new SqlCommand())
                            {
                                cmd.Connection = connection;
                                cmd.CommandTimeout = 1800;
                                cmd.CommandText = String.Format("exec sp_helptext @objname");
                                // The view name travels as a parameter and is not pasted into the
                                // SQL text.
                                cmd.Parameters.Add(new SqlParameter("@objname", viewName));

                                using (SqlDataReader reader = cmd.ExecuteReader())
                                {
                                    bool returnData = false;
                                    StringBuilder sb = new StringBuilder();
                                    while (reader.Read())
                                    {
                                        string textResult = reader.GetString(0);
                                        if (returnData)
                                        {
                                            if (!textResult.StartsWith("AS"))
                                            {
                                                sb.Append(textResult);
                                            }
                                        }
                                        else if ((textResult != null) && textResult.Contains("CREATE VIEW"))
                                        {
                                            returnData = true;
                                        }
                                    }
                                    sb.Replace("dbo.", "");
                                    // Dictionary.Add throws ArgumentException if the same view
                                    // name is passed twice.
                                    result.Add(viewName, sb.ToString());
                                }
                            }
                        }
                    }
                    return result;
                }
            }
            finally
            {
                TaskManager.EndTask(key);
            }
        }

        #endregion

        #region Initial Subset Replication Playback

        /// <summary>
        /// One-shot alternative to Initialize and GetCacheTableData: each table's generated script
        /// is run through a SqlDataAdapter into one DataSet, which is returned in a serializer, or
        /// null when no table returned a row. GetTableChanges reaches NeedsFullSync and
        /// GenerateSqlCommandText, which read the instance field context set by Initialize rather
        /// than the context argument here.
        /// </summary>
        public IPrmDataSetSerializer GetChanges(IDBContext context, string machineName, ICacheTable[] cacheTables, Dictionary<string, List<object>> parentObjects, out long current_sync_version)
        {
            SecurityManager.VerifyAuthenticated();

            //Start Local Tracking Guid
            Guid key = TaskManager.BeginTask(GetType(), context, machineName);
            try
            {
                using (DataSet ds = new DataSet())
                {
                    using (SqlConnection connection = new SqlConnection(SqlLib.GetConnectionString(context.Server, context.Database, null)))
                    {
                        connection.Open();
                        // The version is read before any table query, on the same connection.
                        current_sync_version = GetCurrentSyncVersion(connection, cacheTables);
                        bool hasTables = false;
                        // Every table is queried even after one has rows; hasTables only records
                        // whether any did.
                        foreach (ICacheTable ct in cacheTables)
                        {
                            if (GetTableChanges(ds, connection, ct, parentObjects))
                            {
                                hasTables = true;
                            }
                        }
                        if (hasTables)
                        {
                            return new PrmDataSetSerializer(ds);
                        }
                        return null;
                    }
                }
            }
            finally
            {
                TaskManager.EndTask(key);
            }
        }

        #endregion

        #region Isolated Replication

        /// <summary>
        /// Loads through the Neo object context every row of each given table whose FilterColumn
        /// equals filterUid, and returns them all in one serializer.
        /// </summary>
        public IPrmDataSetSerializer GetFilterRows(IDBContext context, string machineName, ICacheTable[] tables, Guid filterUid)
        {
            SecurityManager.VerifyAuthenticated();

            //Start Local Tracking Guid
            Guid key = TaskManager.BeginTask(GetType(), context, machineName);
            try
            {
                using (ObjectContext objContext = context.GetObjectContext("GetFilterRows"))
                {
                    // The loop casts each entry to CacheTable, so any other ICacheTable
                    // implementation throws InvalidCastException here.
                    foreach (CacheTable cacheTable in tables)
                    {
                        FetchSpecification fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(cacheTable.TableName));
                        fs.Qualifier = Qualifier.Format(cacheTable.FilterColumn + " = {0}", filterUid);
                        objContext.GetObjects(fs);
                    }
                    return new PrmDataSetSerializer(objContext);
                }
            }
            finally
            {
                TaskManager.EndTask(key);
            }
        }
        #endregion

        /// <summary>
        /// Sets both batch limits; zero or negative values fall back in the getters.
        /// SetMaxRows(1000, 0) gives MaxRows 1000 and MaxRowToFetchFromSql 1000, and SetMaxRows(0,
        /// 200) gives 5000 and 200.
        /// </summary>
        public void SetMaxRows(int maxRows, int maxRowToFetchFromSql)
        {
            MaxRows = maxRows;
            MaxRowToFetchFromSql = maxRowToFetchFromSql;
        }

        #region protected methods

        #region properties
        /// <summary>
        /// Upper bound on loop passes in one GetCacheTableData call.
        /// </summary>
        protected int MaxRows
        {
            get
            {
                int maxRows = recordWindow;
                if (_maxRows.HasValue && _maxRows.Value > 0)
                {
                    maxRows = _maxRows.Value;
                }
                return maxRows;
            }
            set
            {
                _maxRows = value;
            }

        }

        /// <summary>
        /// Number of keys GetDataRow sends per XML batch; falls back to MaxRows, which itself falls
        /// back to recordWindow.
        /// </summary>
        protected int MaxRowToFetchFromSql
        {
            get
            {
                int maxRowToFetchFromSql = MaxRows;
                if (_maxRowToFetchFromSql.HasValue && _maxRowToFetchFromSql.Value > 0)
                {
                    maxRowToFetchFromSql = _maxRowToFetchFromSql.Value;
                }
                return maxRowToFetchFromSql;
            }
            set
            {
                _maxRowToFetchFromSql = value;
            }
        }
        #endregion

        /// <summary>
        /// returns TRUE if at least one row has been found
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="connection"></param>
        /// <param name="cacheTable"></param>
        /// <param name="parentObjects"></param>
        /// <returns bool></returns>
        protected bool GetTableChanges(DataSet ds, SqlConnection connection, ICacheTable cacheTable, Dictionary<string, List<object>> parentObjects)
        {

            // The full-or-incremental choice is stored on the filled DataTable as the FullSync
            // extended property, the only marker in the data set of how each table was read.
            bool fullSync = NeedsFullSync(cacheTable);

            using (SqlDataAdapter ad = new SqlDataAdapter())
            {
                ad.SelectCommand = GenerateSqlCommandText(cacheTable, fullSync, parentObjects);
                ad.SelectCommand.Connection = connection;
                ad.SelectCommand.CommandTimeout = 1800;

                // Fill names the DataTable after the cache table, so the lookup on the next line
                // finds it.
                ad.Fill(ds, cacheTable.TableName);
                DataTable dt = ds.Tables[cacheTable.TableName];
                dt.ExtendedProperties.Add("FullSync", fullSync);
                ad.SelectCommand.Dispose();
                return dt.Rows.Count > 0;
            }
        }

        /// <summary>
        /// Reads the database-wide change-tracking version. A NULL result, which SQL Server returns
        /// when change tracking is not enabled on the database, raises DeveloperException; no row
        /// at all returns -1.
        /// </summary>
        protected long GetCurrentSyncVersion(SqlConnection connection, ICacheTable[] cacheTables)
        {            
            string SQL = "SELECT CHANGE_TRACKING_CURRENT_VERSION() AS Current_Version";
            using (SqlCommand command = new SqlCommand(SQL, connection))
            {
                command.CommandTimeout = 1800;
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        int idx = reader.GetOrdinal("Current_Version");
                        if (reader.IsDBNull(idx))
                        {
                            throw new DeveloperException("The TRACKING_CURRENT_VERSION IS NULL");
                        }
                        else
                        {
                            return reader.GetInt64(idx);
                        }
                    }
                    return _initialSyncVersion;
                }
            }
        }

        /// <summary>
        /// Decides per table whether the client needs a full copy: true when its Last_Sync_Version
        /// is older than CHANGE_TRACKING_MIN_VALID_VERSION for the table. With a minimum of 120,
        /// last sync 100 gives true and last sync 150 gives false. It opens its own connection to
        /// the table's database.
        /// </summary>
        protected bool NeedsFullSync(ICacheTable cacheTable)
        {
            using (SqlConnection connection = new SqlConnection(GetConnectionString(context, cacheTable)))
            {
                connection.Open();

                using (SqlCommand command = new SqlCommand())
                {
                    command.Connection = connection;
                    command.CommandTimeout = 1800;
                    command.CommandText = "SELECT CHANGE_TRACKING_MIN_VALID_VERSION(OBJECT_ID(@TableName)) AS Min_Valid_Version";
                    // A null table name is sent as an empty string.
                    command.Parameters.AddWithValue("@TableName", (object)cacheTable.TableName ?? string.Empty);

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            int idx = reader.GetOrdinal("Min_Valid_Version");
                            // A NULL minimum means the table has no change tracking, so the
                            // replication rule config is consulted: TransferDirection None, Upload
                            // or Download returns true, and an empty TransferDirection falls back
                            // to the NeverReplicate attribute. Any other value, a missing
                            // attribute or a missing table entry ends in DeveloperException.
                            if (reader.IsDBNull(idx))
                            {
                                //if no change tracking then we skip the table sync since unit is configured as server only
                                string xpathQuery = string.Format("tables/table[@name=\"{0}\"]", cacheTable.TableName);
                                XmlElement xe = (XmlElement)ReplicationRuleConfig.XmlDocument.SelectSingleNode(xpathQuery);
                                if (xe != null)
                                {
                                    if (xe.HasAttribute("TransferDirection"))
                                    {
                                        string transferDirection = xe.GetAttribute("TransferDirection");
                                        bool breturn = false;
                                        if (!string.IsNullOrEmpty(transferDirection))
                                        {
                                            if (transferDirection == "None" || transferDirection == "Upload" || transferDirection == "Download")
                                            {
                                                breturn = true;
                                            }
                                        }
                                        else
                                        {
                                            breturn = XmlUtil.GetAttributeValue<bool>(xe, "NeverReplicate", false);
                                        }
                                        if (breturn)
                                        {
                                            return breturn;
                                        }
                                    }
                                }
                                throw new DeveloperException("Change Tracking is not enabled for table " + cacheTable.TableName);
                            }
                            else
                            {
                                long min_valid_version = reader.GetInt64(idx);
                                return cacheTable.Last_Sync_Version < min_valid_version;
                            }
                        }
                        // A query that returns no row counts as needing a full copy.
                        return true;
                    }
                }
            }
        }

        /// <summary>
        /// Generates SQL Query
        /// </summary>
        protected SqlCommand GenerateSqlCommandText(ICacheTable cacheTable, bool fullSync, Dictionary<string, List<object>> parentObjects)
        {
            // Builds a multi-statement script on one SqlCommand: a temp table is prepared,
            // distinct keys of the rows to send are inserted into it, deletes are added for
            // incremental reads, and a final SELECT returns the temp table. Every value is added
            // as a parameter of this same command.
            SqlCommand command = new SqlCommand();
            const string tableAlias = "t";
            // Each table may live in its own database, and every table reference below is
            // qualified with this name.
            string database = ReplicationConfigUtil.GetDBForTable(context.Database, cacheTable.TableName);

            bool hasLastModifiedDateColumn = ReplicationConfigUtil.HasLastModifiedDateColumn(cacheTable.TableName);
            List<string> primaryKeyColumns = ReplicationConfigUtil.GetPrimaryKeyColumns(cacheTable.TableName);

            //WHERE t.[isprm_SerializableObject_uid] IN ('XXX', 'YYY', 'ZZZ')   XXX and others are Parent Uids passed
            //Pass model as well 
            //for ex-Obs? Lab? Dev? app? Fw? and if needs to be there addd production as well
            //also in ComputedColumns pass "Deleted" while the table is in subset selection mode
            //Disable if config table, json config table down
            if (ReplicationConfigUtil.GenerateSqlCommandText(cacheTable, context, fullSync, database, tableAlias, hasLastModifiedDateColumn, primaryKeyColumns,
                command, parentObjects))
            {
                // When the helper has built the whole command itself it returns true, and that
                // command is returned unchanged without the script below.
                return command;
            }

            List<string> selectInfos = new List<string>();
            // The tracking ID decides below whether changes are read from a named change table or
            // from CHANGETABLE directly.
            Guid? sqlChangeTrackingID = ReplicationConfigUtil.SqlChangeTrackingID(cacheTable, fullSync);
            StringBuilder sb = ReplicationConfigUtil.AddCreateTempTable(cacheTable, command, database, fullSync, 
                hasLastModifiedDateColumn, primaryKeyColumns, sqlChangeTrackingID, null, null);

            // Create temp table with the unique ID of affected rows
            sb.AppendFormat("\r\nINSERT {0}(", ReplicationConfigUtil.FormatTempTableName(cacheTable));
            // Incremental reads carry operation, context and version into the temp table; full
            // copies insert only the key and, when present, LastModifiedDate.
            if (!fullSync)
            {
                sb.Append("[SYS_CHANGE_OPERATION], [SYS_CHANGE_CONTEXT], [SYS_CHANGE_VERSION], ");
            }
            if (hasLastModifiedDateColumn)
            {
                sb.AppendFormat("[{0}], ", "LastModifiedDate");
            }

            sb.AppendFormat("[{0}])\r\nSELECT DISTINCT ", primaryKeyColumns[0]);
            // tce is the alias that key and change columns are read from: the base table t for a
            // full copy, the change table ct otherwise.
            string tce = tableAlias;
            if (!fullSync)
            {
                tce = "ct";
                sb.AppendFormat(" {0}.[SYS_CHANGE_OPERATION], {0}.[SYS_CHANGE_CONTEXT], (CASE {0}.[SYS_CHANGE_OPERATION] WHEN 'I' THEN {0}.[SYS_CHANGE_CREATION_VERSION] ELSE {0}.[SYS_CHANGE_VERSION] END) AS [SYS_CHANGE_VERSION],\r\n",
                    tce);
            }
            if (hasLastModifiedDateColumn)
            {
                sb.AppendFormat("{0}.[{1}], ", tableAlias, "LastModifiedDate");
            }

            sb.AppendFormat("{0}.[{1}]\r\nFROM", tce, primaryKeyColumns[0]);
            if (!fullSync)
            {
                if (ReplicationConfigUtil.IsGuidValid(sqlChangeTrackingID))
                {
                    // With a valid tracking ID the changes come from a named table; otherwise
                    // CHANGETABLE(CHANGES ...) starts from @Last_Sync_Version, whose parameter the
                    // helper call below adds.
                    sb.AppendFormat(" [" + ReplicationConfigUtil.FormatTempSqlChangeTrackingTableName(cacheTable, sqlChangeTrackingID) + "] AS {0}\r\n\tINNER JOIN",
                        tce);
                }
                else
                {
                    sb.AppendFormat(" CHANGETABLE(CHANGES [{0}]..[{1}], {2}) AS {3}\r\n\tINNER JOIN",
                        database, EscapeIdentifier(cacheTable.TableName), "@Last_Sync_Version", tce);
                }
                ReplicationConfigUtil.AddLastSyncVersionParam(cacheTable, command, selectInfos);

            }
            // WITH(NOLOCK) reads the base table without shared locks. In incremental mode the
            // inner join on the key drops change rows whose base row no longer exists, which is
            // why deletes are gathered separately below.
            sb.AppendFormat(" [{1}]..[{0}] AS {2} WITH(NOLOCK)",
                EscapeIdentifier(cacheTable.TableName), database, tableAlias);
            if (fullSync)
            {
                sb.Append("\r\n");
            }
            else
            {
                sb.AppendFormat(" ON {0}.[{1}] = {2}.[{1}]\r\n",
                    tce, primaryKeyColumns[0], tableAlias);
            }
            // The temp table is joined as t1, and only rows with a NULL t1 key are kept, so a key
            // already in the temp table is not inserted again; incremental reads also match on the
            // operation under a fixed collation.
            string temp_tableAlias = tableAlias + "1";
            sb.AppendFormat("\tLEFT OUTER JOIN {0} AS {1} ON {2}.[{3}] = {1}.[{3}]\r\n",
                ReplicationConfigUtil.FormatTempTableName(cacheTable), temp_tableAlias, tableAlias, primaryKeyColumns[0]);
            if (!fullSync)
            {//because of primary key constrou.  [Code] [SYS_CHANGE_OPERATION], [SYS_CHANGE_CONTEXT], [SYS_CHANGE_VERSION]          
                sb.AppendFormat("\t\tAND {0}.[SYS_CHANGE_OPERATION] = {1}.[SYS_CHANGE_OPERATION] COLLATE SQL_Latin1_General_CP1_CI_AS\r\n", tce, temp_tableAlias);
            }
            // first records whether WHERE has been written yet; every later condition goes through
            // AddWhereOrAnd with it.
            bool first = true;
            // Parent filter: one parent value gives = @Uid, several give IN (@Uid0,@Uid1,...), so
            // three parents produce t.[Col] IN (@Uid0,@Uid1,@Uid2). A filtered table without a
            // matching parentObjects entry throws ApplicationException.
            if (!string.IsNullOrEmpty(cacheTable.FilterColumn))
            {
                if (parentObjects == null || !parentObjects.ContainsKey(cacheTable.FilterName))
                {
                    throw new ApplicationException("The Cache table " + cacheTable.TableName + " has a filter " + cacheTable.FilterName + ", but none was sent");
                }
                sb.Append("WHERE ");
                first = false;
                List<object> parentObjectList = parentObjects[cacheTable.FilterName];
                sb.AppendFormat("{1}.[{0}]", EscapeIdentifier(cacheTable.FilterColumn), tableAlias);
                if (parentObjectList.Count == 1)
                {
                    sb.AppendFormat(" = @Uid");
                    command.Parameters.AddWithValue("Uid", parentObjectList[0]);
                }
                else
                {
                    sb.Append(" IN (");
                    for (int idx = 0; idx < parentObjectList.Count; ++idx)
                    {
                        if (idx > 0)
                        {
                            sb.Append(",");
                        }
                        sb.AppendFormat("@Uid{0}", idx);
                        command.Parameters.AddWithValue("Uid" + idx.ToString(), parentObjectList[idx]);
                    }
                    sb.Append(")");
                }
            }
            else if (cacheTable.ChildTables != null && cacheTable.ChildTables.Count > 0)
            {
                // Child filter: a row is kept when its first key column appears in any child
                // table's primary key column, the tests joined with OR.
                sb.Append("WHERE ");
                first = false;
                for (int idx = 0; idx < cacheTable.ChildTables.Count; ++idx)
                {
                    string childTable = cacheTable.ChildTables[idx];
                    Neo.Core.IEntityMap childMap = Neo.Core.ObjectContext.EntityMapFactory.GetMap(childTable);
                    if (idx > 0)
                    {
                        sb.Append(" OR ");
                    }
                    sb.AppendFormat("{4}.[{0}] IN (SELECT [{1}] FROM [{3}]..[{2}] WITH(NOLOCK))",
                        primaryKeyColumns[0], childMap.PrimaryKeyColumns[0], EscapeIdentifier(childTable), database, tableAlias);
                }
            }
            else
            {
                // Without parent or child filtering, a full copy may be narrowed by a
                // last-sync-date filter, and the table also gets the helper's exclude-row filter.
                if (fullSync)
                {
                    string filterText = ReplicationConfigUtil.AddLastSyncDateFilter(cacheTable, tableAlias, hasLastModifiedDateColumn, command, selectInfos);
                    if (!string.IsNullOrEmpty(filterText))
                    {
                        ReplicationConfigUtil.AddWhereOrAnd(sb, ref first, false);
                        sb.Append(filterText);
                    }
                }

                ReplicationConfigUtil.AddExcludeRowFilter(sb, cacheTable, tableAlias, ref first);
            }
            string name = string.Empty, value = string.Empty;
            // A configured ReplicateIf value is appended as text directly after the t. alias.
            if (ReplicationConfigUtil.GetReplicateIfValueAttribute(cacheTable.TableName, ref name, ref value))
            {
                ReplicationConfigUtil.AddWhereOrAnd(sb, ref first, false);
                sb.AppendFormat(" {0}.{1}\r\n", tableAlias, value);
            }
            // The IS NULL test on t1 is always added, which makes the LEFT JOIN exclude keys
            // already in the temp table.
            ReplicationConfigUtil.AddWhereOrAnd(sb, ref first, false);
            sb.AppendFormat("{0}.[{1}] IS NULL\r\n", temp_tableAlias, primaryKeyColumns[0]);
            if (fullSync)
            {
                sb.Append("\r\n");
                ReplicationConfigUtil.AddOptimizeFor(sb, cacheTable.QueryOptimizeOption, selectInfos);
            }
            else
            {

                // Only inserts and updates come through the base-table join; deletes are collected
                // by BuildRetrieveDeleteRow.
                ReplicationConfigUtil.AddWhereOrAnd(sb, ref first, false);
                sb.AppendFormat("{0}.[SYS_CHANGE_OPERATION] IN ('I', 'U')\r\n", tce);

                // Sync-version and change-context conditions are added only when the table defines
                // them.
                if (cacheTable.Sync_Version != null)
                {
                    ReplicationConfigUtil.AddWhereOrAnd(sb, ref first, false);
                    sb.Append(ReplicationConfigUtil.AddSyncVersionFilter(cacheTable, command, tce, selectInfos));
                }
                if (cacheTable.HasChangeContextToExclude)
                {
                    string changeContext = ReplicationConfigUtil.BuildChangeContextFilter(cacheTable, command, selectInfos);
                    if (!string.IsNullOrEmpty(changeContext))
                    {
                        ReplicationConfigUtil.AddWhereOrAnd(sb, ref first, false);
                        sb.Append(changeContext);
                    }
                }
                ReplicationConfigUtil.AddOptimizeFor(sb, cacheTable.QueryOptimizeOption, selectInfos);

                // Retrieve delete rows
                first = true;
                // first is reset to true beforehand, so the delete retrieval's first condition
                // begins with a new WHERE.
                ReplicationConfigUtil.BuildRetrieveDeleteRow(sb, command, database, cacheTable, tableAlias, tce,
                    fullSync, primaryKeyColumns, selectInfos, sqlChangeTrackingID, ref first);
            }

            // The final SELECT returns the columns inserted above with the key last;
            // GetCacheTableData reads them by name.
            sb.Append("\r\nSELECT ");
            if (!fullSync)
            {
                sb.Append("[SYS_CHANGE_OPERATION], [SYS_CHANGE_CONTEXT], [SYS_CHANGE_VERSION], ");
            }
            sb.AppendFormat("[{1}]\r\nFROM {0}\r\n",
                ReplicationConfigUtil.FormatTempTableName(cacheTable), primaryKeyColumns[0]);
            // Any last-copied-object filter is appended after the final FROM.
            ReplicationConfigUtil.AddLastCopiedObjectFilter(sb, cacheTable, command, fullSync, string.Empty, hasLastModifiedDateColumn, primaryKeyColumns);

            command.CommandText = sb.ToString();
            return command;
        }

        /// <summary>
        /// Connection string for the database that holds one table, which can differ from the
        /// context database.
        /// </summary>
        protected string GetConnectionString(IDBContext context, ICacheTable cacheTable)
        {
            return SqlLib.GetConnectionString(context.Server, ReplicationConfigUtil.GetDBForTable(context.Database, cacheTable.TableName), null);
        }

        protected string GetConnectionString(IDBContext context, ICacheTable[] cacheTables)
        {
            // Normally the connection database would be the same as the subscribed database, but database per table requires every table to be in
            // a different database
            if (cacheTables.Count() <= 1)
            {
                // A single table connects straight to its own database; with several, the context
                // database is used and every query names its table's database explicitly.
                return GetConnectionString(context, cacheTables.FirstOrDefault());
            }
            else
            {
                return SqlLib.GetConnectionString(context.Server, context.Database, null);
            }
        }

        /// <summary>
        /// Doubles closing brackets so a name stays one identifier inside [ ]: a]b becomes a]]b.
        /// Null is returned as null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        /// <summary>
        /// Binary values are decoded as ASCII and string values returned as they are; callers test
        /// IsDBNull first, since DBNull would fail the cast.
        /// </summary>
        protected string BytesToString(SqlDataReader reader, int ordinalNumber)
        {
            object value = reader.GetValue(ordinalNumber);
            if (value is byte[])
            {
                value = Encoding.ASCII.GetString((byte[])value);
            }
            return (string)value;
        }

        /// <summary>
        /// Closes and disposes the session connection, ignoring errors from either step, and clears
        /// the field so GetCacheTableData reopens it on next use.
        /// </summary>
        protected void DisposeConnection()
        {
            if (connection != null)
            {
                try
                {
                    if (ReplicationExceptionUtil.IsConnectionOpen(connection))
                    {
                        connection.Close();
                    }
                }
                catch (Exception)
                { }
                try
                {
                    connection.Dispose();
                }
                catch
                { }
                connection = null;
            }
        }

        /// <summary>
        /// Same pattern for the reader; clearing the field is what makes the next pass run a new
        /// query.
        /// </summary>
        protected void DisposeReader()
        {
            if (reader != null)
            {
                try
                {
                    if (!reader.IsClosed)
                    {
                        reader.Close();
                    }
                }
                catch
                { }
                try
                {
                    reader.Dispose();
                }
                catch
                { }
                reader = null;
            }
        }

        /// <summary>
        /// Disposes the pending key state and clears it; a second call returns at once.
        /// </summary>
        protected void DisposeTableSelectInfos()
        {
            if (_tableSelectInfos == null)
            {
                return;
            }

            try
            {
                _tableSelectInfos.Dispose();
            }
            catch
            { }
            _tableSelectInfos = null;
        }

        /// <summary>
        /// Second phase of GetCacheTableData: for each table result it takes the keys parked in
        /// TableSelectInfos, asks the helper for a select statement taking an XML list of keys, and
        /// runs it in batches of MaxRowToFetchFromSql keys. Each returned row is matched to its
        /// pending ChangeValues by key, filled with all columns, and moved into the table result.
        /// Tables without an entry, or with no statement built, are skipped.
        /// </summary>
        protected void GetDataRow(List<ICacheTableValues> ctvs)
        {
            if (ctvs == null)
            {
                return;
            }

            foreach (ICacheTableValues cacheTableValues in ctvs)
            {
                var tableSelectInfo = _tableSelectInfos.Find(s => s.TableName.Equals(cacheTableValues.TableName));
                if(tableSelectInfo == null)
                {
                    continue;
                }

                // The cache table configuration supplies the database the select runs against.
                var cacheTable = cacheTables.FirstOrDefault(s => s.TableName.Equals(cacheTableValues.TableName));
                string database = ReplicationConfigUtil.GetDBForTable(context.Database, cacheTable.TableName);

                string commandText;
                // Nothing is queried for this table when the helper builds no statement.
                if (ReplicationConfigUtil.BuildSelectList(database, tableSelectInfo, cacheTableValues.FullSync, out commandText))
                {
                    using (SqlConnection conn = new SqlConnection(GetConnectionString(context, cacheTable)))
                    {
                        conn.Open();

                        using (SqlCommand selectListCommand = new SqlCommand(commandText))
                        {
                            try
                            {
                                selectListCommand.Connection = conn;
                                selectListCommand.CommandTimeout = 1800;
                                selectListCommand.Prepare();

                                // The keys travel as one XML parameter named after the table, for
                                // example @Orders_XML.
                                string xmlParam = $"@{tableSelectInfo.TableName}_XML";
                                selectListCommand.Parameters.Add(xmlParam, SqlDbType.Xml);

                                // This local index is the batch cursor for BuildObjectXML,
                                // separate from the field that tracks the current table; the
                                // helper advances it and the loop stops when it returns false.
                                int index = 0;
                                string xmlString;

                                List<string> primaryKeyColumns = ReplicationConfigUtil.GetPrimaryKeyColumns(tableSelectInfo.TableName);

                                int keyValueColumnIdx = ReplicationConfigUtil.GetPropertyOrdinal(tableSelectInfo.TableName, primaryKeyColumns[0]);

                                while (ReplicationConfigUtil.BuildObjectXML(tableSelectInfo, MaxRowToFetchFromSql, primaryKeyColumns, ref index,
                                   out xmlString))
                                {
                                    selectListCommand.Parameters[xmlParam].Value = xmlString;

                                    using (SqlDataReader rowsReader = selectListCommand.ExecuteReader(CommandBehavior.SingleResult))
                                    {
                                        try
                                        {
                                            while (rowsReader.Read())
                                            {
                                                int idx = rowsReader.GetOrdinal(primaryKeyColumns[0]);
                                                var value = rowsReader.GetValue(idx);
                                                // Linear search of the pending rows by the value in
                                                // the key slot that GetCacheTableData filled.
                                                var changevalue = tableSelectInfo.ChangeValues.FirstOrDefault(s =>
                                                {
                                                    bool found = false;
                                                    if (s.Values[keyValueColumnIdx].Equals(value))
                                                    {
                                                        found = true;
                                                    }
                                                    return found;
                                                });
                                                if (changevalue != null)
                                                {
                                                    int columnsLength = ReplicationConfigUtil.ColumnsLength(tableSelectInfo.TableName);
                                                    List<string> columns = ReplicationConfigUtil.GetColumns(tableSelectInfo.TableName);
                                                    // Columns are copied in configured order, so
                                                    // Values[i] matches the i-th entry of GetColumns;
                                                    // the key slot is overwritten with the same value.
                                                    for (int i = 0; i < columnsLength; i++)
                                                    {
                                                        idx = rowsReader.GetOrdinal(columns.ElementAt(i));
                                                        changevalue.Values[i] = rowsReader.GetValue(idx);
                                                    }
                                                    // The matched row leaves the pending list, so a
                                                    // repeated key later in the results finds no match
                                                    // and is ignored.
                                                    tableSelectInfo.ChangeValues.Remove(changevalue);
                                                    cacheTableValues.Values.Add(changevalue);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            // A failed read cancels the command before rethrowing
                                            // to the outer handler, which wraps the error with the
                                            // table and SQL text.
                                            if (selectListCommand != null)
                                            {
                                                try
                                                {
                                                    selectListCommand.Cancel();
                                                }
                                                catch
                                                { }
                                            }
                                            throw;
                                        }
                                    }
                                }
                                tableSelectInfo.ClearSelectInfos();
                            }
                            catch (Exception ex)
                            {
                                if (selectListCommand != null)
                                {
                                    try
                                    {
                                        selectListCommand.Cancel();
                                    }
                                    catch
                                    { }
                                }
                                throw new ApplicationException("Error-GetDataRow retrieve cache data from " + cacheTableValues + " with command " + selectListCommand.CommandText, ex);
                            }
                        }
                    }
                }
            }

        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases pending key state, reader and connection in that order, ignoring reader and
        /// close errors.
        /// </summary>
        public void Dispose()
        {
            DisposeTableSelectInfos();
            if (reader != null)
            {
                try
                {
                    reader.Dispose();
                }
                catch
                { }
                reader = null;
            }
            if (connection != null)
            {
                try
                {
                    connection.Close();
                }
                catch
                { }
                connection.Dispose();
                connection = null;
            }
        }

        #endregion
    }
}
