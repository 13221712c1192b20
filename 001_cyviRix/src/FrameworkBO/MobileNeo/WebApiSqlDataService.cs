/*
 * Runs the data requests of a web API against SQL Server. It fetches rows, single rows, counts,
 * stored procedure results and whole data sets into PrmDataSetSerializer and
 * PrmDataTableSerializer objects, and it runs commands and saves changed DataSets. The hand-built
 * fetch paths generate SQL with SqlCommandGenerator or call a stored procedure, open a new
 * SqlConnection on every attempt and read each result set into a table serializer. Retryable
 * failures are tried again up to MaxRetryCnt more times, and the final exception is tagged with
 * the first one. Other operations go through a PSSqlDataStoreSurrogate built from the context.
 * Audit writes run as background tasks kept in _tasks, which Dispose waits on, so an instance must
 * be disposed after its last call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Caching;
using System.Threading.Tasks;
using Neo.Core;
using Neo.Database;
using Neo.Framework;
using Neo.Core.Util;
using Neo.SqlClient;
using cyviRix.Framework.Audit;
using cyviRix.Framework.DB;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Service;
using cyviRix.Framework.Util;
using FrameworkBO.MobileLogging;

namespace FrameworkBO.MobileNeo
{
    /// <summary>
    /// Holds no connection or store between calls: every operation builds its own command,
    /// connection or surrogate from the IDataStoreContext it is given. The only state kept across
    /// calls is the list of pending audit tasks.
    /// </summary>
    public class WebApiSqlDataService : ISqlDataService, IDisposable
    {
        /// <summary>
        /// Number of extra attempts after the first failure. With 2, a retryable error is tried
        /// three times in all: retryCnt 0 and 1 lead to a retry, and at retryCnt 2 the exception is
        /// thrown.
        /// </summary>
        public const int MaxRetryCnt = 2;

        /// <summary>
        /// Logger taken from MobileLogger.Current when the instance is built. It is used for audit
        /// start failures and for the wait summary in Dispose.
        /// </summary>
        private readonly IMobileLog _logger = MobileLogger.Current;
        /// <summary>
        /// Audit tasks started by HandleAudit. Dispose waits on every one of them, and nothing
        /// removes finished tasks, so the list grows for the life of the instance.
        /// </summary>
        private readonly IList<Task> _tasks = new List<Task>();

        /// <summary>
        /// Builds a new surrogate store from the context's Server, Database and ClientMachineName.
        /// Every caller creates its own, and the save paths create a fresh one before each save
        /// attempt.
        /// </summary>
        private static PSSqlDataStoreSurrogate Create(IDataStoreContext dsc)
        {
            return new PSSqlDataStoreSurrogate(dsc.Server, dsc.Database, typeof(PSSqlImplFactory),
                dsc.ClientMachineName);
        }

        /// <summary>
        /// Connection string for the hand-built SqlConnection paths. It is built from DBServer,
        /// Database and ClientMachineName, while Create uses the context's Server property instead.
        /// </summary>
        protected string GetConnectionString(IDataStoreContext dataStoreContext)
        {
            return SqlLib.GetConnectionString(dataStoreContext.DBServer, dataStoreContext.Database,
                dataStoreContext.ClientMachineName);
        }

        /// <summary>
        /// Starts a background audit write and returns without waiting for it. auditType is
        /// "userRead" for reads, "conflict" for a save conflict and "user" for a completed save.
        /// </summary>
        protected void HandleAudit(IDataStoreContext ctx, string auditType, DataSet ds)
        {
            // Nothing to audit when there is neither a DataSet nor a description. A read audit
            // with a null DataSet is therefore written only when ctx.AuditDescription is set.
            if (ds == null && string.IsNullOrEmpty(ctx.AuditDescription))
                return;
            // Returns early for AuditModes.None. Read callers have already tested the Read flag,
            // but the save paths call here without testing the mode, so this check is what
            // silences them.
            if (ctx.AuditMode == AuditModes.None) return;

            // The task works on a copy because the save methods dispose the DataSet in their
            // finally block, which can run before the background write reads it.
            DataSet auditDS = null;
            if (ds != null)
                auditDS = ds.Copy();
            try
            {
                // Every context value is read inside the lambda, so the task uses the ctx
                // properties as they are when it runs, not as they were when the call was made.
                var t = Task.Run(() => Auditing.SaveAuditDataSet(auditDS, ctx.Server, ctx.Database, auditType, ctx.LastModifiedByUid, ctx.ClientMachineName, ctx.AuditDescription, ctx.AuditPatientUid));
                // Dispose waits on this task later. Exceptions thrown inside the task are not
                // caught here; they only appear as an AggregateException in Dispose.
                _tasks.Add(t);
            }
            catch (Exception exc)
            {
                // Logs only failures to start the task, such as Task.Run throwing. The caller goes
                // on as if the audit had been queued.
                _logger.Error(
                    $"Exception writing to audit log from WebApiSqlDataService: \r\nException Type: {exc.GetType().Name}\r\nMessage: {exc.Message}\r\nStack Trace: {exc.StackTrace}");
            }
        }

        /// <summary>
        /// Builds a table serializer that is named by its position in the result rather than by a
        /// table name. Only the non-business-object stored procedure path uses it. All remaining
        /// rows of the reader's current result set are loaded.
        /// </summary>
        protected IPrmDataTableSerializer GetDataTableSerializer(IDataReader reader, int index)
        {
            PrmDataTableSerializer pdts = new PrmDataTableSerializer(reader, index);

            FillDataTableSerializer(pdts, reader);
            return pdts;
        }

        /// <summary>
        /// Builds a table serializer named after a table and sets MarkAsLoaded before filling it.
        /// MarkAsLoaded is true only when the fetch is known to cover the whole entity or the
        /// table-name row did not say otherwise.
        /// </summary>
        protected IPrmDataTableSerializer GetDataTableSerializer(IDataReader reader, string tableName,
            bool markAsLoaded)
        {
            PrmDataTableSerializer pdts = new PrmDataTableSerializer(tableName, reader);
            pdts.MarkAsLoaded = markAsLoaded;

            FillDataTableSerializer(pdts, reader);
            return pdts;
        }

        /// <summary>
        /// Reads every remaining row of the current result set only. It never calls NextResult, so
        /// the caller decides whether to move on to another result set afterwards.
        /// </summary>
        protected void FillDataTableSerializer(PrmDataTableSerializer pdts, IDataReader reader)
        {
            using (new Neo.Core.PerformanceTrace("FillDataTableSerializer"))
            {
                // The loop uses synchronous Read even when an async caller supplied the reader, so
                // the row loop blocks the calling thread.
                while (reader.Read())
                {
                    // A new array sized to FieldCount is allocated for each row, and GetValues
                    // fills it in column order.
                    var v = new Object[reader.FieldCount];
                    reader.GetValues(v);
                    pdts.AddRow(v);
                }
            }
        }

        /// <summary>
        /// Returns an empty stream. Nothing is fetched.
        /// </summary>
        public IPrmDataStream GetPDS()
        {
            return new PrmDataStream();
        }

        /// <summary>
        /// Wraps the result of FetchRows in a stream. Retries, auditing and exceptions all come
        /// from FetchRows.
        /// </summary>
        public IPrmDataStream PDSFetchRows(IFetchSpecification fetchSpec, int timeout, IDataStoreContext ctx)
        {
            var dss = FetchRows(fetchSpec, timeout, ctx);
            return new PrmDataStream(dss);
        }

        /// <summary>
        /// Runs the SELECT that SqlCommandGenerator builds from fetchSpec and returns a DataSet
        /// serializer. Without spans there is one table named after the entity map. With spans the
        /// result sets come in pairs: a one-row set holding a table name, then that table's data.
        /// </summary>
        public IPrmDataSetSerializer FetchRows(IFetchSpecification fetchSpec, int timeout, IDataStoreContext ctx)
        {
            // The TaskManagerUsing scope times the whole call, retries included. Its Duration is
            // copied into the returned serializer.
            using (TaskManagerUsing tmu = new TaskManagerUsing(new TaskBase(GetType(), "FetchRows", ctx, fetchSpec),
                       false))
            {
                string auditObjectGuid;
                PerformanceCommandTrace pct = null;
                try
                {
                    // AuditModes is tested as a bit flag, so any mode with the Read bit set writes
                    // a "userRead" audit. That audit is queued once per call, before the first
                    // attempt, even if every attempt then fails.
                    if ((ctx.AuditMode & AuditModes.Read) == AuditModes.Read)
                        HandleAudit(ctx, "userRead", null);

                    // The SQL text and the parameter objects are generated once, outside the retry
                    // loop. Every attempt reuses the same commandText and the same scg.Parameters
                    // instances.
                    PSSqlImplFactory implFactory = new PSSqlImplFactory();
                    SqlCommandGenerator scg = new SqlCommandGenerator(implFactory, ctx.Database);
                    var commandText = scg.GenerateSelect(fetchSpec);
                    Exception firstException = null;
                    // Counts the failed attempts so far. Compared with MaxRetryCnt, it limits how
                    // many times the loop runs.
                    int retryCnt = 0;
                    // based on sqlHelperImpl and DbDataStore
	                while (true)
                    {
                        // A new SqlCommand is built on every attempt. The previous one is disposed
                        // when the using block ends, after the catch has run.
                        using (SqlCommand command = new SqlCommand())
                        {
                            command.CommandText = commandText;
                            // Sets the per-table default timeout first, so an explicit timeout
                            // below overrides it. A timeout of -1 keeps the table default.
                            Neo.SqlClient.SqlImplFactory.SetCommandTimeout(fetchSpec.EntityMap.TableName, command);
                            if (timeout != -1)
                            {
                                command.CommandTimeout = timeout;
                            }

                            // These parameter instances are shared between attempts. A
                            // SqlParameter can belong to only one SqlParameterCollection, so the
                            // catch clears this command's collection before the next attempt adds
                            // them again.
                            foreach (IDataParameter parameter in scg.Parameters)
                                command.Parameters.Add(parameter);

                            // Tracing is created only when information tracing is on. The Open,
                            // Execute and Read calls below mark timing points on the trace and are
                            // skipped when pct is null.
                            if (implFactory.Trace.IsTraceInformationEnabled)
                                pct = new PerformanceCommandTrace(implFactory.Trace, "FetchRows", command);

                            try
                            {
                                // A new connection is opened for each attempt and closed when the
                                // using block ends, also when returning or throwing, so a retry
                                // never reuses a failed connection.
                                using (SqlConnection connection = new SqlConnection(GetConnectionString(ctx)))
                                {
                                    command.Connection = connection;
                                    connection.Open();
                                    if (pct != null) pct.Open();
                                    using (SqlDataReader reader = command.ExecuteReader())
                                    {
                                        if (pct != null) pct.Execute();

                                        // if there are no spans, treat it as the old cases where we use the table name
                                        // as the index
                                        if ((fetchSpec.Spans == null) || (fetchSpec.Spans.Length == 0))
                                        {
                                            // The true argument puts the serializer in the same
                                            // table-name mode that FetchStoredProcedure uses when
                                            // useBusinessObjects is set.
                                            using (PrmDataSetSerializer dataset = new PrmDataSetSerializer(true))
                                            {
                                                // The table is marked as fully loaded only for an
                                                // unfiltered, unlimited fetch: no Qualifier, no
                                                // eMapArgs and a FetchLimit of -1. For example,
                                                // FetchLimit 50 with no qualifier gives false,
                                                // because the rows may be only part of the table.
                                                var markAsLoaded = (fetchSpec.Qualifier == null) && ((fetchSpec.eMapArgs == null) || (fetchSpec.eMapArgs.Length == 0)) &&
                                                                   fetchSpec.FetchLimit == -1;
                                                // The single result set is read straight into a
                                                // table named after the entity map. No table-name
                                                // row is expected on this path.
                                                dataset.AddDataTable(GetDataTableSerializer(reader, fetchSpec.EntityMap.TableName, markAsLoaded));
                                                // The duration is taken after all rows have been
                                                // read, so it covers the time spent reading them.
                                                dataset.Duration = tmu.Duration;
                                                return dataset;
                                            }
                                        }

                                        // With spans, the SQL is expected to return a one-row set
                                        // naming each table, followed by that table's data set,
                                        // repeated for each table.
                                        using (PrmDataSetSerializer dataset = new PrmDataSetSerializer(true))
                                        {
                                            // Reads the first row of the current table-name set.
                                            // An empty table-name set ends the loop, and the
                                            // tables collected so far are returned.
                                            while (reader.Read())
                                            {
                                                // The name is read from column 0 as a string. A
                                                // database NULL there makes GetString throw.
                                                string tableName = reader.GetString(0);
                                                // A second row in the table-name set is treated as
                                                // malformed input. The NeoException it throws then
                                                // goes through the retry check like any other error.
                                                if (reader.Read())
                                                    throw new NeoException(
                                                        "There should only be one row in the TableName row for " +
                                                        tableName);
                                                // Moves from the table-name set to the data set that
                                                // follows it. The return value is not checked, so a
                                                // missing data set is read as the following result
                                                // set or as none.
                                                reader.NextResult();

                                                // MarkEntityAsLoaded needs it in table name format for confirmation, and if it needs to strip
                                                // something off, will be fine
                                                DbDataStore.GetTableName(tableName, out tableName,
                                                    out auditObjectGuid);
                                                // GetTableName splits the raw name into the table
                                                // name and an auditObjectGuid. Only the exact value
                                                // "DoNotMarkEntityAsLoaded" stops the table from
                                                // being marked as loaded.
                                                dataset.AddDataTable(GetDataTableSerializer(reader, tableName,
                                                    auditObjectGuid != "DoNotMarkEntityAsLoaded"));
                                                // Moves to the next table-name set. When no result
                                                // sets are left, the loop ends and the collected
                                                // tables are returned.
                                                if (!reader.NextResult())
                                                    break;
                                            }

                                            if (pct != null) pct.Read();
                                            dataset.Duration = tmu.Duration;
                                            return dataset;
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Retries only while the count is under MaxRetryCnt and
                                // RetryableSqlExceptionMapper classifies the error as retryable.
                                // Any other error is thrown at once, including on the first
                                // attempt.
                                if (retryCnt < MaxRetryCnt &&
                                    RetryableSqlExceptionMapper.IsRetryableException(e))
                                {
                                    // Only the first failure is kept. Later retryable failures are
                                    // traced but not stored.
                                    if (firstException == null)
                                        firstException = e;

                                    implFactory.Trace.TraceError(e, "Exception when fetching rows. Will retry. :{0}",
                                        e.Message);
                                    // Frees the shared parameter instances from this command so
                                    // the next attempt can add them to its new command.
                                    command.Parameters.Clear();
                                }
                                else
                                {
                                    // Before rethrowing, the first retryable failure is attached
                                    // to the final exception's Data, so both appear in
                                    // diagnostics. When the first attempt fails with a
                                    // non-retryable error, nothing is attached.
                                    StoreFirstException(e, firstException);
                                    implFactory.Trace.TraceError(e, "FetchRows exception {0}", fetchSpec);
                                    throw;
                                }
                            }
                        }

                        // The count is raised only after a retryable failure, because every other
                        // path returns or throws first.
                        retryCnt++;
                    }
                }
                finally
                {
                    // Disposes only the last trace created. A new trace is assigned on each
                    // attempt.
                    if (pct != null) pct.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs the COUNT query generated from fetchSpec and returns its value. It uses the same
        /// per-attempt command, connection and retry steps as FetchRows, but it writes no read
        /// audit.
        /// </summary>
        public int CountRows(IFetchSpecification fetchSpec, int timeout, IDataStoreContext ctx)
        {
            using (TaskManagerUsing tmu =
                   new TaskManagerUsing(new TaskBase(GetType(), "CountRows", ctx, fetchSpec), false))
            {
                PerformanceCommandTrace pct = null;
                try
                {
                    PSSqlImplFactory implFactory = new PSSqlImplFactory();
                    SqlCommandGenerator scg = new SqlCommandGenerator(implFactory, ctx.Database);
                    // GenerateCount builds the count text and fills scg.Parameters, which are then
                    // reused across attempts like in FetchRows.
                    var commandText = scg.GenerateCount(fetchSpec);
                    Exception firstException = null;
                    int retryCnt = 0;
                    // based on sqlHelperImpl and DbDataStore
                    while (true)
                    {
                        using (SqlCommand command = new SqlCommand())
                        {
                            command.CommandText = commandText;
                            // The table default timeout is applied first, and an explicit timeout
                            // other than -1 replaces it.
                            Neo.SqlClient.SqlImplFactory.SetCommandTimeout(fetchSpec.EntityMap.TableName, command);
                            if (timeout != -1)
                            {
                                command.CommandTimeout = timeout;
                            }

                            foreach (IDataParameter parameter in scg.Parameters)
                                command.Parameters.Add(parameter);

                            if (implFactory.Trace.IsTraceInformationEnabled)
                                pct = new PerformanceCommandTrace(implFactory.Trace, "FetchRows", command);

                            try
                            {
                                using (SqlConnection connection = new SqlConnection(GetConnectionString(ctx)))
                                {
                                    command.Connection = connection;
                                    connection.Open();
                                    if (pct != null) pct.Open();
                                    // The cast needs the scalar to be a boxed int. A NULL result,
                                    // DBNull or a bigint count would throw here, and that
                                    // exception then goes through the retry check.
                                    var rowsReturned = (int) command.ExecuteScalar();
                                    if (pct != null) pct.Execute();
                                    return rowsReturned;
                                }
                            }
                            catch (Exception e)
                            {
                                if (retryCnt < MaxRetryCnt &&
                                    RetryableSqlExceptionMapper.IsRetryableException(e))
                                {
                                    if (firstException == null)
                                        firstException = e;

                                    implFactory.Trace.TraceError(e, "Exception when count rows. Will retry. :{0}",
                                        e.Message);
                                    // Clears the shared parameters so the next attempt's new
                                    // command can take them.
                                    command.Parameters.Clear();
                                }
                                else
                                {
                                    // Attaches the first retryable failure to the exception before
                                    // it is rethrown unchanged.
                                    StoreFirstException(e, firstException);
                                    implFactory.Trace.TraceError(e, "CountRows exception {0}", fetchSpec);
                                    throw;
                                }
                            }
                        }

                        retryCnt++;
                    }
                }
                finally
                {
                    if (pct != null) pct.Dispose();
                }
            }
        }

        /// <summary>
        /// Wraps FetchRow in a stream and returns null only when FetchRow returns null.
        /// </summary>
        public IPrmDataStream PDSFetchRow(string tableName, object[] eMapArgs, object[] pkvalues, IDataStoreContext ctx)
        {
            var dsd = FetchRow(tableName, eMapArgs, pkvalues, ctx);
            return dsd == null ? null : new PrmDataStream(dsd);
        }

        /// <summary>
        /// Looks up one row by primary key values and returns a one-table serializer holding zero
        /// or one row. A missing row gives an empty table, not an exception.
        /// </summary>
        public IPrmDataTableSerializer FetchRow(string tableName, object[] eMapArgs, object[] pkvalues,
            IDataStoreContext ctx)
        {
            // The TaskBase here gets the table name instead of a fetch specification, so the task
            // record carries only the table name.
            using (TaskManagerUsing tmu =
                   new TaskManagerUsing(new TaskBase(GetType(), "FetchRow", ctx, tableName, null), false))
            {
                PerformanceCommandTrace pct = null;
                try
                {
                    if ((ctx.AuditMode & AuditModes.Read) == AuditModes.Read)
                        HandleAudit(ctx, "userRead", null);

                    PSSqlImplFactory implFactory = new PSSqlImplFactory();
                    SqlCommandGenerator scg = new SqlCommandGenerator(implFactory, ctx.Database);
                    // Builds a fetch specification that matches pkvalues against the table's key,
                    // with eMapArgs passed through, then generates the SELECT from it once, before
                    // the retry loop.
                    var fetchSpec = ObjectHelper.CreatePrimaryKeyFetchSpec(tableName, pkvalues, eMapArgs);
                    var commandText = scg.GenerateSelect(fetchSpec);
                    Exception firstException = null;
                    int retryCnt = 0;
                    while (true)
                    {
                        using (SqlCommand command = new SqlCommand())
                        {
                            // The parameters are added before SetCommandTimeout, and no caller
                            // timeout is taken. The table default always decides this command's
                            // timeout.
                            command.CommandText = commandText;
                            foreach (IDataParameter parameter in scg.Parameters)
                                command.Parameters.Add(parameter);
                            Neo.SqlClient.SqlImplFactory.SetCommandTimeout(tableName, command);

                            if (implFactory.Trace.IsTraceInformationEnabled)
                                pct = new PerformanceCommandTrace(implFactory.Trace, "FetchRows", command);

                            try
                            {
                                using (SqlConnection connection = new SqlConnection(GetConnectionString(ctx)))
                                {
                                    command.Connection = connection;
                                    connection.Open();
                                    if (pct != null) pct.Open();
                                    using (SqlDataReader reader = command.ExecuteReader())
                                    {
                                        if (pct != null) pct.Execute();

                                        // The serializer is created with only the table name, and
                                        // MarkAsLoaded is never set on this path.
                                        using (PrmDataTableSerializer pdts = new PrmDataTableSerializer(tableName))
                                        {
                                            // Copies at most the first row. An empty result leaves
                                            // the table with no rows.
                                            if (reader.Read())
                                            {
                                                Object[] v = new object[reader.FieldCount];
                                                reader.GetValues(v);
                                                pdts.AddRow(v);
                                            }

                                            // A second row means the key did not identify a single
                                            // row, so a NeoException is thrown. It then goes
                                            // through the retry check like other errors.
                                            if (reader.Read())
                                                throw new NeoException(
                                                    "Was searching by primary key and only expecting one row, but more than one row was returned.");
                                            if (pct != null) pct.Read();
                                            // The duration covers the audit queueing, command
                                            // generation, any retries and the read.
                                            pdts.Duration = tmu.Duration;
                                            return pdts;
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Same retry rule as FetchRows: at most MaxRetryCnt retries, and
                                // only for errors the mapper calls retryable.
                                if (retryCnt < MaxRetryCnt && RetryableSqlExceptionMapper.IsRetryableException(e))
                                {
                                    if (firstException == null)
                                        firstException = e;

                                    // retryCnt is logged so the trace shows which attempt failed,
                                    // starting at 0.
                                    implFactory.Trace.TraceError(e, "Exception when FetchRow. Will retry {0}:{1}",
                                        retryCnt, e.Message);
                                    command.Parameters.Clear();
                                }
                                else
                                {
                                    StoreFirstException(e, firstException);
                                    // The key values are written into the trace through
                                    // ConvertParametersToString, with false as its second
                                    // argument.
                                    implFactory.Trace.TraceError(e, "FetchRows exception {0}({1})", tableName,
                                        NeoTracing.ConvertParametersToString(pkvalues, false));
                                    throw;
                                }
                            }
                        }

                        retryCnt++;
                    }
                }
                finally
                {
                    if (pct != null) pct.Dispose();
                }
            }
        }

        /// <summary>
        /// Wraps the stored procedure result in a stream. The serializer is disposed when the using
        /// block ends, after the stream has been built from it.
        /// </summary>
        public IPrmDataStream PDSFetchStoredProcedure(bool useBusinessObjects, string storedProcedure,
            object[] args, IDataStoreContext ctx, int timeout)
        {
            using (var dss = FetchStoredProcedure(useBusinessObjects, storedProcedure, args, ctx, timeout))
                return new PrmDataStream(dss);
        }

        /// <summary>
        /// Calls a stored procedure with name/value parameters and reads every result set it
        /// returns. With useBusinessObjects, results are read as table-name set and data set pairs,
        /// as in FetchRows with spans. Otherwise each result set becomes a table numbered by its
        /// position.
        /// </summary>
        public IPrmDataSetSerializer FetchStoredProcedure(bool useBusinessObjects, string storedProcedure,
            object[] parameters, IDataStoreContext ctx, int timeout)
        {
            using (TaskManagerUsing tmu =
                   new TaskManagerUsing(new TaskBase(GetType(), "FetchStoredProcedure", ctx, storedProcedure, null),
                       false))
            {
                // Both values are filled by DbDataStore.GetTableName on each pass of the
                // business-object loop.
                string tableName, auditObjectGuid;
                PerformanceCommandTrace pct = null;
                try
                {
                    if ((ctx.AuditMode & AuditModes.Read) == AuditModes.Read)
                        HandleAudit(ctx, "userRead", null);

                    PSSqlImplFactory implFactory = new PSSqlImplFactory();
                    Exception firstException = null;
                    int retryCnt = 0;
                    while (true)
                    {
                        using (SqlCommand command = new SqlCommand())
                        {
                            // The procedure name is the command text and CommandType is
                            // StoredProcedure, so no SQL is generated on this path.
                            command.CommandText = storedProcedure;
                            command.CommandType = CommandType.StoredProcedure;
                            // -1 keeps the SqlCommand default timeout. No per-table timeout is
                            // applied here.
                            if (timeout != -1)
                            {
                                command.CommandTimeout = timeout;
                            }

                            // parameters is a flat array of pairs: name, value, name, value. The
                            // i++ inside the body steps over the name, so each pass of the loop
                            // uses two elements. An odd length makes parameters[i] throw for the
                            // last name.
                            if (parameters != null)
                                for (int i = 0; i < parameters.Length; i++)
                                {
                                    string name = (string) parameters[i++];
                                    // The raw value is converted by
                                    // SqlImplFactory.GetParameterValue before the parameter is
                                    // built. The type check below tests the converted value.
                                    object value = SqlImplFactory.GetParameterValue(parameters[i], null);
                                    var ndt = value as NeoDate;
                                    // A NeoDate value gets an explicit SqlDbType.Date. Other
                                    // values go through AddWithValue, which infers the SQL type
                                    // from the CLR type of the value.
                                    if (ndt != null)
                                    {
                                        var par = new SqlParameter(name, value)
                                        {
                                            SqlDbType = SqlDbType.Date
                                        };
                                        command.Parameters.Add(par);
                                    }
                                    else
                                        command.Parameters.AddWithValue(name, value);
                                }

                            // The SqlParameter objects are built fresh on each attempt from the
                            // parameters array, so a retry does not depend on the earlier
                            // command's collection.
                            if (implFactory.Trace.IsTraceInformationEnabled)
                                pct = new PerformanceCommandTrace(implFactory.Trace, "FetchRows", command);

                            try
                            {
                                using (SqlConnection connection = new SqlConnection(GetConnectionString(ctx)))
                                {
                                    command.Connection = connection;
                                    connection.Open();
                                    if (pct != null) pct.Open();
                                    using (SqlDataReader reader = command.ExecuteReader())
                                    {
                                        if (pct != null) pct.Execute();
                                        // The flag passed to the serializer is the same
                                        // useBusinessObjects choice that selects the reading mode
                                        // below.
                                        using (var dataset = new PrmDataSetSerializer(useBusinessObjects))
                                        {
                                            if (useBusinessObjects)
                                            {
                                                // Business-object mode: each pass reads one
                                                // table-name row, checks there is only one, moves to
                                                // the data set that follows and loads it under the
                                                // parsed name.
                                                while (reader.Read())
                                                {
                                                    // The raw name is parsed before the single-row
                                                    // check, so the error message names the parsed
                                                    // table.
                                                    DbDataStore.GetTableName(reader.GetString(0), out tableName,
                                                        out auditObjectGuid);

                                                    if (reader.Read())
                                                        throw new NeoException(
                                                            "There should only be one row in the TableName row for " +
                                                            tableName);
                                                    reader.NextResult();

                                                    // Marked as loaded unless the auditObjectGuid part
                                                    // equals "DoNotMarkEntityAsLoaded".
                                                    var table = GetDataTableSerializer(reader, tableName,
                                                        auditObjectGuid != "DoNotMarkEntityAsLoaded");
                                                    dataset.AddDataTable(table);
                                                    if (!reader.NextResult()) break;
                                                }
                                            }
                                            else
                                            {
                                                // Positional mode: the first result set is loaded
                                                // even when it is empty, because the do/while tests
                                                // NextResult only after the load. Three result sets
                                                // become tables 0, 1 and 2.
                                                int tableCnt = 0;
                                                do
                                                {
                                                    var s = reader.GetSchemaTable().TableName;

                                                    dataset.AddDataTable(GetDataTableSerializer(reader, tableCnt++));
                                                } while (reader.NextResult());
                                            }

                                            // The Read mark is set once, after every result set
                                            // has been read.
                                            if (pct != null) pct.Read();
                                            dataset.Duration = tmu.Duration;
                                            return dataset;
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Retryable errors are retried with the same limit as the other
                                // fetch methods.
                                if (retryCnt < MaxRetryCnt && RetryableSqlExceptionMapper.IsRetryableException(e))
                                {
                                    if (firstException == null)
                                        firstException = e;

                                    implFactory.Trace.TraceError(e,
                                        "Exception when FetchDataSetWithTimeout. Will retry. :{0}", e.Message);
                                    // Clears the parameters, although each attempt builds its own
                                    // new SqlParameter objects anyway.
                                    command.Parameters.Clear();
                                }
                                else
                                {
                                    // The first failure is attached to e, which becomes the inner
                                    // exception of the wrapper thrown below.
                                    StoreFirstException(e, firstException);
                                    implFactory.Trace.TraceError(e, "FetchDataSetWithTimeout exception {0}",
                                        storedProcedure);
                                    // Unlike the other fetch methods, the final error is wrapped
                                    // in an ApplicationException whose message is the procedure
                                    // name followed by the parameters from
                                    // ConvertParametersToString with true. The original exception
                                    // is kept as the inner exception.
                                    throw new ApplicationException(
                                        string.Format("{0} {1}", storedProcedure,
                                            NeoTracing.ConvertParametersToString(parameters, true)), e);
                                }
                            }
                        }

                        retryCnt++;
                    }
                }
                finally
                {
                    if (pct != null) pct.Dispose();
                }
            }
        }

        /// <summary>
        /// Wraps FetchDataSet in a stream. The serializer is disposed when the using block ends,
        /// after the stream has been built from it.
        /// </summary>
        public IPrmDataStream PDSFetchDataSet(IFetchSpecification fetchSpec, int timeout, IDataStoreContext ctx)
        {
            using (var dss = FetchDataSet(fetchSpec, timeout, ctx))
                return new PrmDataStream(dss);
        }

        /// <summary>
        /// Fetches through the surrogate store's FetchDataSet instead of a hand-built command. The
        /// DataSet is converted to business-object form and wrapped in a serializer. Retries follow
        /// the same limit and classification as the other methods.
        /// </summary>
        public IPrmDataSetSerializer FetchDataSet(IFetchSpecification fetchSpec, int timeout, IDataStoreContext ctx)
        {
            // this doesn't check security, the caller must verify security

            using (TaskManagerUsing tmu =
                   new TaskManagerUsing(new TaskBase(GetType(), "FetchDataSet", ctx, fetchSpec), false))
            {
                // Filled by ConvertToBODataSet but not used after that.
                string auditObjectGuid;

                // This read audit is outside any try block, so an exception thrown while queueing
                // it escapes before any fetch happens.
                if ((ctx.AuditMode & AuditModes.Read) == AuditModes.Read)
                    HandleAudit(ctx, "userRead", null);

                PSSqlImplFactory implFactory = new PSSqlImplFactory();
                // For a cached table, this method only writes a trace line. Nothing is read from
                // or stored in a cache here.
                if (fetchSpec.EntityMap.IsCached != EntityMap.CacheType.None)
                {
                    if (implFactory.Trace.IsTraceInformationEnabled)
                        implFactory.Trace.TraceInformation("Cached Table: " + fetchSpec.EntityMap.TableName);
                }

                Exception firstException = null;
                int retryCnt = 0;
                while (true)
                {
                    try
                    {
                        // A fresh surrogate is created on each attempt, so a retry does not reuse
                        // a store that has already failed.
                        PSSqlDataStoreSurrogate store = Create(ctx);
                        using (DataSet dataset = store.FetchDataSet(fetchSpec, timeout))
                        {
                            // ConvertToBODataSet runs on the fetched DataSet before it is wrapped.
                            // No ambient audit table name is given, since the second argument is
                            // null.
                            DbDataStore.ConvertToBODataSet(dataset, null, out auditObjectGuid);
                            using (PrmDataSetSerializer pdss = new PrmDataSetSerializer(dataset))
                            {
                                pdss.Duration = tmu.Duration;
                                return pdss;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // No parameters need clearing on this path, because the surrogate builds
                        // its own command on each attempt.
                        if (retryCnt < MaxRetryCnt && RetryableSqlExceptionMapper.IsRetryableException(e))
                        {
                            if (firstException == null)
                                firstException = e;
                            implFactory.Trace.TraceError(e, "Exception when FetchDataSet. Will retry. :{0}", e.Message);
                        }
                        else
                        {
                            // The final error, with the first retryable failure attached, is
                            // rethrown unchanged.
                            StoreFirstException(e, firstException);
                            implFactory.Trace.TraceError(e, "FetchDatSet exception {0}", fetchSpec);
                            throw;
                        }
                    }

                    // Raised only after a retryable failure, since the other paths have already
                    // returned or thrown.
                    retryCnt++;
                }
            }
        }

        /// <summary>
        /// Returns the summed affected-row count together with the duration in one tuple.
        /// </summary>
        public Tuple<int, int> ExecuteNonQuery(IDataStoreCommand[] dscs, IDataStoreContext ctx)
        {
            int duration;
            int rows = ExecuteNonQueryDuration(dscs, ctx, out duration);
            return new Tuple<int, int>(rows, duration);
        }

        /// <summary>
        /// Runs each command as a stored procedure, one at a time through one surrogate, and adds
        /// up their affected-row counts. For example, commands affecting 2, 0 and 5 rows give 7.
        /// There is no retry, and an exception stops the loop, leaving earlier commands executed.
        /// </summary>
        public int ExecuteNonQueryDuration(IDataStoreCommand[] dscs, IDataStoreContext ctx, out int duration)
        {
            using (TaskManagerUsing tmu =
                   new TaskManagerUsing(new TaskBase(GetType(), "ExecuteNonQuery", ctx, dscs), false))
            {
                int totalRowsAffected = 0;
                PSSqlDataStoreSurrogate store = Create(ctx);
                // An empty array runs nothing and returns 0.
                foreach (IDataStoreCommand dsc in dscs)
                {
                    // Sets CommandType on the caller's own command objects, so they stay marked as
                    // stored procedures after this call.
                    dsc.CommandType = CommandType.StoredProcedure;
                    // Each command is passed in its own one-element array, so the surrogate runs
                    // them separately rather than as one batch.
                    totalRowsAffected += store.ExecuteNonQuery(new[] {dsc});
                }

                // The duration is taken after every command has finished.
                duration = tmu.Duration;
                return totalRowsAffected;
            }
        }

        /// <summary>
        /// Packs the scalar result and the duration into a tuple.
        /// </summary>
        public Tuple<object, int> ExecuteScalar(IDataStoreCommand dsc, IDataStoreContext ctx)
        {
            int duration;
            object o = ExecuteScalarDuration(dsc, ctx, out duration);
            return new Tuple<object, int>(o, duration);
        }

        /// <summary>
        /// Runs one command as a stored procedure through a new surrogate and returns its scalar
        /// result without a cast. The caller's command has its CommandType changed to
        /// StoredProcedure.
        /// </summary>
        public object ExecuteScalarDuration(IDataStoreCommand dsc, IDataStoreContext ctx, out int duration)
        {
            using (TaskManagerUsing tmu =
                   new TaskManagerUsing(new TaskBase(GetType(), "ExecuteScalar", ctx, dsc), false))
            {
                PSSqlDataStoreSurrogate store = Create(ctx);
                dsc.CommandType = CommandType.StoredProcedure;

                object retval = store.ExecuteScalar(dsc);

                duration = tmu.Duration;

                return retval;
            }
        }

        /// <summary>
        /// Passes the command to the surrogate's ExecuteWithMessages and returns its result
        /// unchanged. The command's CommandType is left as the caller set it.
        /// </summary>
        public object ExecuteWithMessages(IDataStoreCommand dsc, IDataStoreContext ctx)
        {
            using (TaskManagerUsing tmu =
                   new TaskManagerUsing(new TaskBase(GetType(), "ExecuteWithMessages", ctx, dsc), false))
            {
                PSSqlDataStoreSurrogate store = Create(ctx);
                return store.ExecuteWithMessages(dsc);
            }
        }

        /// <summary>
        /// Delegates the check to the surrogate store with the table name and primary key values.
        /// The result comes from the store's VerifyDelete.
        /// </summary>
        public bool VerifyDelete(string tableName, object[] primaryKeys, IDataStoreContext ctx)
        {
            using (TaskManagerUsing tmu =
                   new TaskManagerUsing(new TaskBase(GetType(), "VerifyDelete", ctx, tableName, null), false))
            {
                PSSqlDataStoreSurrogate store = Create(ctx);
                return store.VerifyDelete(tableName, primaryKeys);
            }
        }

        /// <summary>
        /// Asks the surrogate whether a row with the given primary key values exists in tableName.
        /// </summary>
        public bool Exists(string tableName, object[] primaryKeys, IDataStoreContext ctx)
        {
            using (TaskManagerUsing tmu =
                   new TaskManagerUsing(new TaskBase(GetType(), "Exists", ctx, tableName, null), false))
            {
                PSSqlDataStoreSurrogate store = Create(ctx);
                return store.Exists(tableName, primaryKeys);
            }
        }

        /// <summary>
        /// Takes a serialized payload, deserializes it into a DataSetSurrogate, converts that to a
        /// DataSet and saves it with the default 30-second timeout. An object of any other type
        /// makes the cast throw.
        /// </summary>
        public Tuple<SyncRowData, DateTime> SaveChangesInDataSet(byte[] data, IDataStoreCommand[] dscs,
            IDataStoreContext ctx)
        {
            PSSqlImplFactory implFactory = new PSSqlImplFactory();
            if (implFactory.Trace.IsTraceInformationEnabled)
                implFactory.Trace.TraceInformation("SaveChanges started. Payload size " + data.Length);

            DataSet dataset = ((DataSetSurrogate) SerializationLib.Deserialize(data)).ConvertToDataSet();
            return SaveChangesInDataSet(dataset, dscs, ctx);
        }

        /// <summary>
        /// Converts the surrogate to a DataSet and saves it with the default 30-second timeout.
        /// </summary>
        public Tuple<SyncRowData, DateTime> SaveChangesInDataSet(DataSetSurrogate dsSurrogate, IDataStoreCommand[] dscs,
            IDataStoreContext ctx)
        {
            DataSet dataset = dsSurrogate.ConvertToDataSet();
            return SaveChangesInDataSet(dataset, dscs, ctx);
        }

        /// <summary>
        /// Loads the serializer into a new DataSet and saves it with the given timeout. The save
        /// disposes the DataSet, and the using block disposes it again.
        /// </summary>
        public Tuple<SyncRowData, DateTime> SaveChangesInDataSet(IPrmDataSetSerializer pdss, IDataStoreCommand[] dscs,
            IDataStoreContext ctx, int timeout)
        {
            using (DataSet dataset = pdss.LoadIntoNewDataSet())
                return SaveChangesInDataSet(dataset, dscs, ctx, timeout);
        }

        public Tuple<SyncRowData, DateTime> SaveChangesInDataSet(IPrmDataSetSerializer pdss, IDataStoreCommand[] dscs,
            IDataStoreContext ctx)
        {
            // Uses 30 as the timeout, the same default as the DataSet overload.
            return SaveChangesInDataSet(pdss, dscs, ctx, 30);
        }

        /// <summary>
        /// Reads the serializer out of the stream and saves it. The as cast gives null for any
        /// other object type, and the next line then throws on the null. prmDataStreamSize is not
        /// used.
        /// </summary>
        public Tuple<SyncRowData, DateTime> PDSSaveChangesInDataSet(IPrmDataStream pdstream, IDataStoreCommand[] dscs,
            IDataStoreContext ctx, int prmDataStreamSize)
        {
            using (var pdss = pdstream.GetObject() as PrmDataSetSerializer)
            using (DataSet dataset = pdss.LoadIntoNewDataSet())
            {
                var srd = SaveChangesInDataSet(dataset, dscs, ctx);
                return srd;
            }
        }

        /// <summary>
        /// Saves with the default 30-second timeout.
        /// </summary>
        public Tuple<SyncRowData, DateTime> SaveChangesInDataSet(DataSet dataset, IDataStoreCommand[] dscs,
            IDataStoreContext ctx)
        {
            return SaveChangesInDataSet(dataset, dscs, ctx, 30);
        }


        /// <summary>
        /// Saves the changed rows in dataset through the surrogate and returns the sync data with a
        /// UTC timestamp. A data conflict gets a single resave after the row errors are cleared.
        /// Other save errors are retried when retryable. The DataSet is always disposed on exit, so
        /// callers must not use it afterwards.
        /// </summary>
        public Tuple<SyncRowData, DateTime> SaveChangesInDataSet(DataSet dataset, IDataStoreCommand[] dscs,
            IDataStoreContext ctx, int timeout)
        {
            using (TaskManagerUsing tmu =
                   new TaskManagerUsing(new TaskBase(GetType(), "SaveChangesInDataSet", ctx, dataset), false))
            {
                // Created only when information tracing is on. It records a sample after the first
                // successful save.
                PerformanceTrace pt = null;
                try
                {
                    PSSqlImplFactory implFactory = new PSSqlImplFactory();
                    if (implFactory.Trace.IsTraceInformationEnabled)
                        pt = new PerformanceTrace(implFactory.Trace, "SaveChangesInDataSet");

                    PSSqlDataStoreSurrogate store = null;
                    SyncRowData srd;
                    Exception firstException = null;
                    int retryCnt = 0;
                    while (true)
                    {
                        try
                        {
                            // A new store is created for each attempt, so each one starts without
                            // state from an earlier failure.
                            store = Create(ctx);
                            // The null argument and true flag are passed through to the surrogate
                            // unchanged on every attempt, including the resave after a conflict.
                            srd = store.SaveChanges(dataset, dscs, null, timeout, true);
                            if (pt != null) pt.AddSample("SaveChanges");
                            break;
                        }
                        catch (DataStoreSaveException e)
                        {
                            // HasErrors marks an update or delete conflict. That case is handled
                            // once and then leaves the loop; it does not use the retry counter.
                            if (e.HasErrors)
                            {
                                if (implFactory.Trace.IsTraceInformationEnabled)
                                    implFactory.Trace.TraceInformation(
                                        "Got update/delete data conflict when saving to DB.");
                                // A failure to queue the conflict audit is traced and ignored, so
                                // it cannot stop the resave that follows.
                                try
                                {
                                    // auditing first conflict
                                    HandleAudit(ctx, "conflict", dataset);
                                }
                                catch (Exception ex)
                                {
                                    if (implFactory.Trace.IsTraceInformationEnabled)
                                        implFactory.Trace.TraceError(ex, "Exception when writing conflict audit record.");
                                }

                                // A new store is created, and row errors are cleared so the resave
                                // does not carry the error marks from the failed save.
                                store = Create(ctx);
                                ClearErrors(dataset);
                                try
                                {
                                    // The resave is made only once. Any failure here ends the
                                    // method.
                                    srd = store.SaveChanges(dataset, dscs, null, timeout, true);
                                }
                                catch (Exception ex)
                                {
                                    // The wrapper keeps the first conflict exception e as its
                                    // inner exception. The resave failure ex appears only through
                                    // its message in the text.
                                    throw new ApplicationException("SaveChangesInDataSet Error 2: " + ex.Message, e);
                                }

                                break;
                            }

                            // A save error without row errors is retried while retryCnt is under
                            // MaxRetryCnt and the mapper calls it retryable, giving at most three
                            // saves.
                            if (retryCnt < MaxRetryCnt &&
                                RetryableSqlExceptionMapper.IsRetryableException(e))
                            {
                                if (firstException == null)
                                    firstException = e;
                                implFactory.Trace.TraceError(e,
                                    "Exception when SAveChangesInDataSet. Will retry. :{0}", e.Message);
                            }
                            else
                            {
                                // Attaches the first retryable failure to the final exception
                                // before it is rethrown.
                                StoreFirstException(e, firstException);
                                implFactory.Trace.TraceError(e, "SaveChangesInDataSet exception");
                                throw;
                            }
                        }

                        retryCnt++;
                    }

                    // The "user" audit is queued only after a successful save and only when the
                    // DataSet has tables, and it runs on a copy taken now.
                    if (dataset.Tables.Count > 0)
                        HandleAudit(ctx, "user", dataset);
                    srd.Duration = tmu.Duration;
                    // The timestamp is DateTime.Now converted to UTC, taken when the save and
                    // audit queueing are done.
                    return new Tuple<SyncRowData, DateTime>(srd, DateTime.Now.ToUniversalTime());
                }
                finally
                {
                    if (pt != null) pt.Dispose();
                    // Disposes the caller's DataSet whether the save worked or not.
                    dataset.Dispose();
                }
            }
        }

        /// <summary>
        /// Attaches the exception of the first failed attempt to the data of the final exception,
        /// under the first free key of "FirstException", "FirstException2" and "FirstException3".
        /// Failures while doing so are ignored.
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="firstException"></param>
        private static void StoreFirstException(Exception ex, Exception firstException)
        {
            try
            {
                // The else-if chain picks the first of the three keys not yet in ex.Data. If all
                // three are taken, nothing is added, and a null firstException never adds
                // anything.
                if (firstException != null && !ex.Data.Contains("FirstException"))
                    ex.Data.Add("FirstException", firstException);
                else if (firstException != null && !ex.Data.Contains("FirstException2"))
                    ex.Data.Add("FirstException2", firstException);
                else if (firstException != null && !ex.Data.Contains("FirstException3"))
                    ex.Data.Add("FirstException3", firstException);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears the error marks on every row of every table. A null DataSet or one with no tables
        /// is left as it is.
        /// </summary>
        private static void ClearErrors(DataSet ds)
        {
            if (ds == null || ds.Tables.Count == 0)
                return;
            foreach (DataTable dataTable in ds.Tables)
            foreach (DataRow row in dataTable.Rows)
                if (row.HasErrors)
                    row.ClearErrors();
        }

        /// <summary>
        /// Builds pivot SQL for a table with a one-column primary key and runs it as a text command
        /// through a new surrogate. The scalar result is cast to string, so the SQL must return a
        /// string or null. The DataSet here only supplies the schema.
        /// </summary>
        public string FetchPivotDataSet(IFetchSpecification fetchSpec, string pivotColumn, string[] pivotValues,
            IDataStoreContext ctx)
        {
            string cStr;
            Neo.Database.IDbCommandBuilder dbCommandBuilder;
            using (DataSet ds = new DataSet())
            {
                // Constraints are turned off so the schema can be loaded into an empty DataSet
                // without enforcing them.
                ds.EnforceConstraints = false;
                // Only the primary key schema is put into the DataSet. The table is then found
                // under the entity map's TableName.
                fetchSpec.EntityMap.UpdateSchemaInDataSet(ds, SchemaUpdate.PrimaryKey);
                DataTable dt = ds.Tables[fetchSpec.EntityMap.TableName];

                // Requires exactly one key column. Composite or keyless tables make it throw a
                // plain Exception before any SQL is built.
                if (fetchSpec.EntityMap.PrimaryKeyColumns.Length != 1)
                    throw new Exception("The table " + fetchSpec.EntityMap.TableName +
                                        " must have a single column primary key");

                var implFactory = new PSSqlImplFactory();
                dbCommandBuilder = implFactory.CreateCommandBuilder(dt);

                // WritePivot creates the command text and parameters from the fetch specification,
                // the pivot column and the values to spread into columns.
                dbCommandBuilder.WritePivot(fetchSpec, pivotColumn, pivotValues);
                // The text is copied out before the using block ends. The builder is still used
                // after that for its Parameters.
                cStr = dbCommandBuilder.Command;
            }

            IDataStoreCommand cmd = new DataStoreCommand(cStr, dbCommandBuilder.Parameters);
            cmd.CommandType = CommandType.Text;
            // Runs through ExecuteScalar with CommandType.Text. A non-string result makes the cast
            // throw, and a database NULL arrives as DBNull, which also fails the cast.
            return (string) Create(ctx).ExecuteScalar(cmd);
        }

        // this method doesn't check security
        public Tuple<DateTime, double> SendReceiveTest(DateTime sendDateTime)
        {
            // Measures from the sender's time to the local clock. If the sender's clock is ahead,
            // the result is negative. DateTime.Now is read twice, so the returned time is slightly
            // later than the one used for the difference.
            TimeSpan ts = DateTime.Now.Subtract(sendDateTime);
            double resultMilliseconds = ts.TotalMilliseconds;
            return new Tuple<DateTime, double>(DateTime.Now, resultMilliseconds);
        }

        /// <summary>
        /// Blocks until every queued audit task has finished, and logs the count and the wait time.
        /// With no tasks it does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_tasks.Any())
            {
                // A new Guid links the "waiting" log line to the "waited" one.
                var guid = Guid.NewGuid();
                var sw = new Stopwatch();
                _logger.Info($"Waiting for {_tasks.Count} Audit Entries to be written. {guid} ");
                sw.Start();
                try
                {
                    Task.WaitAll(_tasks.ToArray());
                }
                catch (AggregateException aex)
                {
                    // Handle returns true for every inner exception, so nothing is rethrown from
                    // Dispose. Task cancellations are dropped without logging, and every other
                    // failure is logged.
                    aex.Flatten().Handle(
                        x =>
                        {
                            if (x.GetType() != typeof(TaskCanceledException))
                                _logger.Error( $"DralanoWebApiServer: Error waiting for audits to complete.",
                                    x);
                            return true;
                        });
                }

                sw.Stop();
                _logger.Info(
                    $"Waited for {_tasks.Count} Audit Entries to be written. {guid} {sw.ElapsedMilliseconds}ms");
            }
        }

        /// <summary>
        /// Async form of CountRows. The connection is opened and the scalar is run with await, and
        /// the same retry limit and first-exception tagging apply.
        /// </summary>
        public async Task<int> CountRowsAsync(IFetchSpecification fetchSpec, int timeout, IDataStoreContext ctx)
        {
            using (TaskManagerUsing tmu =
                   new TaskManagerUsing(new TaskBase(GetType(), "CountRowsAsync", ctx, fetchSpec), false))
            {
                PerformanceCommandTrace pct = null;
                try
                {
                    PSSqlImplFactory implFactory = new PSSqlImplFactory();
                    SqlCommandGenerator scg = new SqlCommandGenerator(implFactory, ctx.Database);
                    var commandText = scg.GenerateCount(fetchSpec);
                    Exception firstException = null;
                    int retryCnt = 0;
                    // based on sqlHelperImpl and DbDataStore
                    while (true)
                    {
                        using (SqlCommand command = new SqlCommand())
                        {
                            command.CommandText = commandText;
                            // The table default timeout is applied first. A caller timeout other
                            // than -1 then replaces it.
                            Neo.SqlClient.SqlImplFactory.SetCommandTimeout(fetchSpec.EntityMap.TableName, command);
                            if (timeout != -1)
                            {
                                command.CommandTimeout = timeout;
                            }

                            foreach (IDataParameter parameter in scg.Parameters)
                                command.Parameters.Add(parameter);

                            if (implFactory.Trace.IsTraceInformationEnabled)
                                pct = new PerformanceCommandTrace(implFactory.Trace, "FetchRows", command);

                            try
                            {
                                using (SqlConnection connection = new SqlConnection(GetConnectionString(ctx)))
                                {
                                    command.Connection = connection;
                                    // ConfigureAwait(false) lets the rest of the method run on any
                                    // thread, without returning to the caller's synchronization
                                    // context.
                                    await connection.OpenAsync().ConfigureAwait(false);
                                    if (pct != null) pct.Open();
                                    // The awaited scalar must be a boxed int, or the cast throws,
                                    // and that failure then goes through the retry check.
                                    var rowsReturned = (int) await command.ExecuteScalarAsync().ConfigureAwait(false);
                                    if (pct != null) pct.Execute();
                                    return rowsReturned;
                                }
                            }
                            catch (Exception e)
                            {
                                if (retryCnt < MaxRetryCnt &&
                                    RetryableSqlExceptionMapper.IsRetryableException(e))
                                {
                                    if (firstException == null)
                                        firstException = e;

                                    implFactory.Trace.TraceError(e, "Exception when count rows. Will retry. :{0}",
                                        e.Message);
                                    // The command's parameter collection is cleared so the reused
                                    // parameter objects can join the next attempt's command.
                                    command.Parameters.Clear();
                                }
                                else
                                {
                                    StoreFirstException(e, firstException);
                                    implFactory.Trace.TraceError(e, "CountRows exception {0}", fetchSpec);
                                    throw;
                                }
                            }
                        }

                        retryCnt++;
                    }
                }
                finally
                {
                    if (pct != null) pct.Dispose();
                }
            }
        }

        /// <summary>
        /// Async form of FetchRows with the same no-spans and span-pair handling. Connection,
        /// execute, Read and NextResult calls are awaited, but the rows of each table are still
        /// read synchronously by FillDataTableSerializer.
        /// </summary>
        public async Task<IPrmDataSetSerializer> FetchRowsAsync(IFetchSpecification fetchSpec, int timeout,
            IDataStoreContext ctx)
        {
            using (TaskManagerUsing tmu =
                new TaskManagerUsing(new TaskBase(GetType(), "FetchRowsAsync", ctx, fetchSpec), false))
            {
                string auditObjectGuid;
                PerformanceCommandTrace pct = null;
                try
                {
                    // The read audit is queued before the first attempt, as in the synchronous
                    // version.
                    if ((ctx.AuditMode & AuditModes.Read) == AuditModes.Read)
                        HandleAudit(ctx, "userRead", null);

                    PSSqlImplFactory implFactory = new PSSqlImplFactory();
                    SqlCommandGenerator scg = new SqlCommandGenerator(implFactory, ctx.Database);
                    // SQL text and parameters are generated once and reused on every attempt.
                    var commandText = scg.GenerateSelect(fetchSpec);
                    Exception firstException = null;
                    int retryCnt = 0;
                    // based on sqlHelperImpl and DbDataStore
                    while (true)
                    {
                        using (SqlCommand command = new SqlCommand())
                        {
                            command.CommandText = commandText;
                            // Per-table default first, then the caller's timeout when it is not
                            // -1.
                            Neo.SqlClient.SqlImplFactory.SetCommandTimeout(fetchSpec.EntityMap.TableName, command);
                            if (timeout != -1)
                            {
                                command.CommandTimeout = timeout;
                            }

                            foreach (IDataParameter parameter in scg.Parameters)
                                command.Parameters.Add(parameter);

                            if (implFactory.Trace.IsTraceInformationEnabled)
                                pct = new PerformanceCommandTrace(implFactory.Trace, "FetchRows", command);

                            try
                            {
                                using (SqlConnection connection = new SqlConnection(GetConnectionString(ctx)))
                                {
                                    command.Connection = connection;
                                    // Each attempt opens its own connection without blocking, and
                                    // the using block closes it on every exit path.
                                    await connection.OpenAsync().ConfigureAwait(false);
                                    if (pct != null) pct.Open();
                                    using (SqlDataReader reader =
                                           await command.ExecuteReaderAsync().ConfigureAwait(false))
                                    {
                                        if (pct != null) pct.Execute();

                                        // if there are no spans, treat it as the old cases where we use the table name
                                        // as the index
                                        if ((fetchSpec.Spans == null) || (fetchSpec.Spans.Length == 0))
                                        {
                                            using (var dataset = new PrmDataSetSerializer(true))
                                            {
                                                // Marked as loaded only for an unfiltered, unlimited
                                                // fetch: no qualifier, no eMapArgs and FetchLimit
                                                // -1.
                                                var markAsLoaded = (fetchSpec.Qualifier == null) &&
                                                                   ((fetchSpec.eMapArgs == null) || (fetchSpec.eMapArgs.Length == 0)) && fetchSpec.FetchLimit == -1;
                                                // This call reads all rows synchronously from the
                                                // async reader.
                                                dataset.AddDataTable(GetDataTableSerializer(reader,
                                                    fetchSpec.EntityMap.TableName,
                                                    markAsLoaded));
                                                dataset.Duration = tmu.Duration;
                                                return dataset;
                                            }
                                        }

                                        using (var dataset = new PrmDataSetSerializer(true))
                                        {
                                            // Each pass starts by reading the one row of a
                                            // table-name set. An empty set ends the loop.
                                            while (await reader.ReadAsync().ConfigureAwait(false))
                                            {
                                                var tableName = reader.GetString(0);
                                                // A second row in the table-name set throws a
                                                // NeoException.
                                                var more = await reader.ReadAsync().ConfigureAwait(false);
                                                if (more)
                                                    throw new NeoException(
                                                        "There should only be one row in the TableName row for " +
                                                        tableName);
                                                // Moves to the data set for this table. The result
                                                // of the move is not checked.
                                                await reader.NextResultAsync().ConfigureAwait(false);

                                                // MarkEntityAsLoaded needs it in table name format for confirmation, and if it needs to strip
                                                // something off, will be fine
                                                DbDataStore.GetTableName(tableName, out tableName,
                                                    out auditObjectGuid);
                                                // The table is not marked as loaded when the parsed
                                                // auditObjectGuid is "DoNotMarkEntityAsLoaded".
                                                dataset.AddDataTable(GetDataTableSerializer(reader, tableName,
                                                    auditObjectGuid != "DoNotMarkEntityAsLoaded"));
                                                // No further result set ends the loop, and the
                                                // tables collected so far are returned.
                                                var more2 = await reader.NextResultAsync().ConfigureAwait(false);
                                                if (!more2)
                                                    break;
                                            }

                                            if (pct != null) pct.Read();
                                            dataset.Duration = tmu.Duration;
                                            return dataset;
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Same retry rule: at most MaxRetryCnt retries, for retryable
                                // errors only.
                                if (retryCnt < MaxRetryCnt && RetryableSqlExceptionMapper.IsRetryableException(e))
                                {
                                    if (firstException == null)
                                        firstException = e;

                                    implFactory.Trace.TraceError(e, "Exception when fetching rows. Will retry. :{0}",
                                        e.Message);
                                    // Clears the shared parameters so the next command can add
                                    // them.
                                    command.Parameters.Clear();
                                }
                                else
                                {
                                    // The first retryable failure is attached before the final
                                    // exception is rethrown.
                                    StoreFirstException(e, firstException);
                                    implFactory.Trace.TraceError(e, "FetchRows exception {0}", fetchSpec);
                                    throw;
                                }
                            }
                        }

                        retryCnt++;
                    }
                }
                finally
                {
                    // Disposes the trace from the last attempt only.
                    if (pct != null) pct.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Async form of FetchRow. It returns a table with zero or one row, or throws when the key
        /// matches more than one row.
        /// </summary>
        public async Task<IPrmDataTableSerializer> FetchRowAsync(string tableName, object[] eMapArgs, object[] pkvalues,
            IDataStoreContext ctx)
        {
            using (TaskManagerUsing tmu =
                new TaskManagerUsing(new TaskBase(GetType(), "FetchRowAsync", ctx, tableName, null), false))
            {
                PerformanceCommandTrace pct = null;
                try
                {
                    if ((ctx.AuditMode & AuditModes.Read) == AuditModes.Read)
                        HandleAudit(ctx, "userRead", null);

                    PSSqlImplFactory implFactory = new PSSqlImplFactory();
                    SqlCommandGenerator scg = new SqlCommandGenerator(implFactory, ctx.Database);
                    // The primary-key fetch specification and its SELECT text are built once,
                    // before the retry loop.
                    var fetchSpec = ObjectHelper.CreatePrimaryKeyFetchSpec(tableName, pkvalues, eMapArgs);
                    var commandText = scg.GenerateSelect(fetchSpec);
                    Exception firstException = null;
                    int retryCnt = 0;
                    while (true)
                    {
                        using (SqlCommand command = new SqlCommand())
                        {
                            command.CommandText = commandText;
                            foreach (IDataParameter parameter in scg.Parameters)
                                command.Parameters.Add(parameter);
                            // No caller timeout is taken, so the per-table default is always used.
                            Neo.SqlClient.SqlImplFactory.SetCommandTimeout(tableName, command);

                            if (implFactory.Trace.IsTraceInformationEnabled)
                                pct = new PerformanceCommandTrace(implFactory.Trace, "FetchRows", command);

                            try
                            {
                                using (SqlConnection connection = new SqlConnection(GetConnectionString(ctx)))
                                {
                                    command.Connection = connection;
                                    await connection.OpenAsync().ConfigureAwait(false);
                                    if (pct != null) pct.Open();
                                    using (SqlDataReader reader =
                                           await command.ExecuteReaderAsync().ConfigureAwait(false))
                                    {
                                        if (pct != null) pct.Execute();

                                        using (var pdts = new PrmDataTableSerializer(tableName))
                                        {
                                            // Loads at most the first row, filling a new array of
                                            // FieldCount values.
                                            if (await reader.ReadAsync().ConfigureAwait(false))
                                            {
                                                var v = new Object[reader.FieldCount];
                                                reader.GetValues(v);
                                                pdts.AddRow(v);
                                            }

                                            // Reads ahead once more. Finding a further row throws,
                                            // because a key lookup must not match more than one
                                            // row.
                                            var more = await reader.ReadAsync().ConfigureAwait(false);
                                            if (more)
                                                throw new NeoException(
                                                    "Was searching by primary key and only expecting one row, but more than one row was returned.");
                                            if (pct != null) pct.Read();
                                            // The duration covers everything from the start of the
                                            // TaskManagerUsing scope.
                                            pdts.Duration = tmu.Duration;
                                            return pdts;
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Retries retryable errors up to the limit and logs the failing
                                // attempt's number.
                                if (retryCnt < MaxRetryCnt && RetryableSqlExceptionMapper.IsRetryableException(e))
                                {
                                    if (firstException == null)
                                        firstException = e;

                                    implFactory.Trace.TraceError(e, "Exception when FetchRow. Will retry {0}:{1}",
                                        retryCnt, e.Message);
                                    // Clears the parameters so the reused objects can be added to
                                    // the next command.
                                    command.Parameters.Clear();
                                }
                                else
                                {
                                    StoreFirstException(e, firstException);
                                    // The table name and converted key values go into the trace
                                    // before the exception is rethrown.
                                    implFactory.Trace.TraceError(e, "FetchRows exception {0}({1})", tableName,
                                        NeoTracing.ConvertParametersToString(pkvalues, false));
                                    throw;
                                }
                            }
                        }

                        retryCnt++;
                    }
                }
                finally
                {
                    if (pct != null) pct.Dispose();
                }
            }
        }

        /// <summary>
        /// Async form of FetchStoredProcedure with the same flat name/value parameter pairs,
        /// NeoDate handling, two reading modes and ApplicationException wrapping of the final
        /// error.
        /// </summary>
        public async Task<IPrmDataSetSerializer> FetchStoredProcedureAsync(bool useBusinessObjects,
            string storedProcedure, object[] parameters, IDataStoreContext ctx, int timeout)
        {
            using (TaskManagerUsing tmu =
                new TaskManagerUsing(
                    new TaskBase(GetType(), "FetchStoredProcedure", ctx, storedProcedure, null),
                    false))
            {
                string tableName, auditObjectGuid;
                PerformanceCommandTrace pct = null;
                try
                {
                    if ((ctx.AuditMode & AuditModes.Read) == AuditModes.Read)
                        HandleAudit(ctx, "userRead", null);

                    PSSqlImplFactory implFactory = new PSSqlImplFactory();
                    Exception firstException = null;
                    int retryCnt = 0;
                    while (true)
                    {
                        using (SqlCommand command = new SqlCommand())
                        {
                            command.CommandText = storedProcedure;
                            command.CommandType = CommandType.StoredProcedure;
                            // -1 keeps the SqlCommand default timeout. No per-table timeout is
                            // used for stored procedures.
                            if (timeout != -1)
                            {
                                command.CommandTimeout = timeout;
                            }

                            // Reads pairs: the i++ inside the body moves from the name to the
                            // value, and the loop's own i++ moves on to the next name.
                            if (parameters != null)
                                for (int i = 0; i < parameters.Length; i++)
                                {
                                    string name = (string) parameters[i++];
                                    object value = SqlImplFactory.GetParameterValue(parameters[i], null);
                                    var ndt = value as NeoDate;
                                    // A converted NeoDate value is sent as SqlDbType.Date. Other
                                    // values get their type inferred by AddWithValue.
                                    if (ndt != null)
                                    {
                                        var par = new SqlParameter(name, value)
                                        {
                                            SqlDbType = SqlDbType.Date
                                        };
                                        command.Parameters.Add(par);
                                    }
                                    else
                                        command.Parameters.AddWithValue(name, value);
                                }

                            if (implFactory.Trace.IsTraceInformationEnabled)
                                pct = new PerformanceCommandTrace(implFactory.Trace, "FetchRows", command);

                            try
                            {
                                using (SqlConnection connection = new SqlConnection(GetConnectionString(ctx)))
                                {
                                    command.Connection = connection;
                                    await connection.OpenAsync().ConfigureAwait(false);
                                    if (pct != null) pct.Open();
                                    using (SqlDataReader reader =
                                           await command.ExecuteReaderAsync().ConfigureAwait(false))
                                    {
                                        if (pct != null) pct.Execute();
                                        using (var dataset = new PrmDataSetSerializer(useBusinessObjects))
                                        {
                                            // Business-object mode reads table-name and data set
                                            // pairs until no result sets remain.
                                            if (useBusinessObjects)
                                            {
                                                while (await reader.ReadAsync().ConfigureAwait(false))
                                                {
                                                    DbDataStore.GetTableName(reader.GetString(0), out tableName,
                                                        out auditObjectGuid);

                                                    // A second row in a table-name set throws before the
                                                    // data set is read.
                                                    var more = await reader.ReadAsync().ConfigureAwait(false);
                                                    if (more)
                                                        throw new NeoException(
                                                            "There should only be one row in the TableName row for " +
                                                            tableName);
                                                    // Moves to the data set that follows the name row,
                                                    // without checking that it exists.
                                                    await reader.NextResultAsync().ConfigureAwait(false);

                                                    // The DoNotMarkEntityAsLoaded marker turns off
                                                    // MarkAsLoaded for this table.
                                                    var table = GetDataTableSerializer(reader, tableName,
                                                        auditObjectGuid != "DoNotMarkEntityAsLoaded");
                                                    dataset.AddDataTable(table);
                                                    var more2 = await reader.NextResultAsync().ConfigureAwait(false);
                                                    if (!more2) break;
                                                }
                                            }
                                            else
                                            {
                                                // Positional mode loads the first result set even
                                                // when it is empty, then numbers each following set
                                                // 1, 2 and so on.
                                                int tableCnt = 0;
                                                do
                                                {
                                                    var s = reader.GetSchemaTable().TableName;

                                                    dataset.AddDataTable(GetDataTableSerializer(reader, tableCnt++));
                                                } while (await reader.NextResultAsync().ConfigureAwait(false));
                                            }

                                            // The Read mark is recorded after all result sets are
                                            // loaded.
                                            if (pct != null) pct.Read();
                                            dataset.Duration = tmu.Duration;
                                            return dataset;
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Retryable errors are tried again up to MaxRetryCnt times.
                                if (retryCnt < MaxRetryCnt && RetryableSqlExceptionMapper.IsRetryableException(e))
                                {
                                    if (firstException == null)
                                        firstException = e;

                                    implFactory.Trace.TraceError(e,
                                        "Exception when FetchDataSetWithTimeout. Will retry. :{0}", e.Message);
                                    command.Parameters.Clear();
                                }
                                else
                                {
                                    // The first failure is attached to e before it is wrapped in
                                    // the ApplicationException.
                                    StoreFirstException(e, firstException);
                                    implFactory.Trace.TraceError(e, "FetchDataSetWithTimeout exception {0}",
                                        storedProcedure);
                                    // The message is the procedure name and the formatted
                                    // parameters, and the original exception is the inner
                                    // exception.
                                    throw new ApplicationException(
                                        string.Format("{0} {1}", storedProcedure,
                                            NeoTracing.ConvertParametersToString(parameters, true)), e);
                                }
                            }
                        }

                        retryCnt++;
                    }
                }
                finally
                {
                    if (pct != null) pct.Dispose();
                }
            }
        }

        /// <summary>
        /// Awaits FetchRowsAsync and wraps the serializer in a stream. Without
        /// ConfigureAwait(false), this await resumes on the captured context.
        /// </summary>
        public async Task<IPrmDataStream> PDSFetchRowsAsync(IFetchSpecification fetchSpec, int timeout,
            IDataStoreContext ctx)
        {
            var dss = await FetchRowsAsync(fetchSpec, timeout, ctx);
            return new PrmDataStream(dss);
        }

        /// <summary>
        /// Awaits FetchRowAsync and wraps the table in a stream. A null result gives a null stream.
        /// </summary>
        public async Task<IPrmDataStream> PDSFetchRowAsync(string tableName, object[] eMapArgs, object[] pkvalues,
            IDataStoreContext ctx)
        {
            var dsd = await FetchRowAsync(tableName, eMapArgs, pkvalues, ctx);
            return dsd == null ? null : new PrmDataStream(dsd);
        }

        /// <summary>
        /// Awaits the stored procedure fetch and disposes the serializer after the stream has been
        /// built from it.
        /// </summary>
        public async Task<IPrmDataStream> PDSFetchStoredProcedureAsync(bool useBusinessObjects, string storedProcedure,
            object[] args, IDataStoreContext ctx, int timeout)
        {
            using (var dss = await FetchStoredProcedureAsync(useBusinessObjects, storedProcedure, args, ctx, timeout))
                return new PrmDataStream(dss);
        }

        /// <summary>
        /// Async form of ExecuteNonQuery. It runs each command as a stored procedure, one after
        /// another, and adds up the affected rows. The duration slot of the returned tuple is
        /// always -1.
        /// </summary>
        public async Task<Tuple<int, int>> ExecuteNonQueryAsync(IDataStoreCommand[] dscs, IDataStoreContext ctx)
        {
            using (TaskManagerUsing tmu =
                new TaskManagerUsing(new TaskBase(GetType(), "ExecuteNonQuery", ctx, dscs), false))
            {
                int totalRowsAffected = 0;
                PSSqlDataStoreSurrogate store = Create(ctx);
                foreach (IDataStoreCommand dsc in dscs)
                {
                    dsc.CommandType = CommandType.StoredProcedure;
                    // The running total is copied before the await and added to afterwards, giving
                    // the same sum as the synchronous loop.
                    int i = totalRowsAffected;
                    int j = await store.ExecuteNonQueryAsync(new[] { dsc });
                    totalRowsAffected = i + j;
                }

                return new Tuple<int, int>(totalRowsAffected, -1);
            }
        }

        /// <summary>
        /// Async form of ExecuteScalar. It sets the command to StoredProcedure, awaits the
        /// surrogate's scalar and returns it with the measured duration.
        /// </summary>
        public async Task<Tuple<object, int>> ExecuteScalarAsync(IDataStoreCommand dsc, IDataStoreContext ctx)
        {
            using (TaskManagerUsing tmu =
                new TaskManagerUsing(new TaskBase(GetType(), "ExecuteScalar", ctx, dsc), false))
            {
                PSSqlDataStoreSurrogate store = Create(ctx);
                dsc.CommandType = CommandType.StoredProcedure;

                object retval = await store.ExecuteScalarAsync<object>(dsc);

                return new Tuple<object, int>(retval, tmu.Duration);
            }
        }

        /// <summary>
        /// Async form of PDSSaveChangesInDataSet. The stream must hold a PrmDataSetSerializer,
        /// since any other object gives null and then throws. prmDataStreamSize is not used.
        /// </summary>
        public async Task<Tuple<SyncRowData, DateTime>> PDSSaveChangesInDataSetAsync(IPrmDataStream pdstream,
            IDataStoreCommand[] dscs, IDataStoreContext ctx, int prmDataStreamSize)
        {
            using (var pdss = pdstream.GetObject() as PrmDataSetSerializer)
            using (DataSet dataset = pdss.LoadIntoNewDataSet())
            {
                var o = await SaveChangesInDataSetAsync(dataset, dscs, ctx);
                return o;
            }
        }

        /// <summary>
        /// Loads the serializer into a new DataSet and saves it asynchronously with the given
        /// timeout. The save disposes that DataSet.
        /// </summary>
        public async Task<Tuple<SyncRowData, DateTime>> SaveChangesInDataSetAsync(IPrmDataSetSerializer pdss,
            IDataStoreCommand[] dscs, IDataStoreContext ctx, int timeout)
        {
            using (DataSet dataset = pdss.LoadIntoNewDataSet())
            {
                var o = await SaveChangesInDataSetAsync(dataset, dscs, ctx, timeout);
                return o;
            }
        }

        /// <summary>
        /// Saves asynchronously with the default 30-second timeout.
        /// </summary>
        public async Task<Tuple<SyncRowData, DateTime>> SaveChangesInDataSetAsync(DataSet dataset,
            IDataStoreCommand[] dscs, IDataStoreContext ctx)
        {
            var o = await SaveChangesInDataSetAsync(dataset, dscs, ctx, 30);
            return o;
        }

        /// <summary>
        /// Async form of SaveChangesInDataSet. The first save and each retry call the surrogate's
        /// synchronous SaveChanges, and only the resave after a conflict is awaited through
        /// SaveChangesAsync.
        /// </summary>
        public async Task<Tuple<SyncRowData, DateTime>> SaveChangesInDataSetAsync(DataSet dataset,
            IDataStoreCommand[] dscs, IDataStoreContext ctx, int timeout)
        {
            using (TaskManagerUsing tmu =
                new TaskManagerUsing(new TaskBase(GetType(), "SaveChangesInDataSet", ctx, dataset), false))
            {
                PerformanceTrace pt = null;
                try
                {
                    PSSqlImplFactory implFactory = new PSSqlImplFactory();
                    if (implFactory.Trace.IsTraceInformationEnabled)
                        pt = new PerformanceTrace(implFactory.Trace, "SaveChangesInDataSet");

                    PSSqlDataStoreSurrogate store = null;
                    SyncRowData srd;
                    Exception firstException = null;
                    int retryCnt = 0;
                    // Loops until a save succeeds, a conflict has been resaved once, or an error
                    // is thrown.
                    while (true)
                    {
                        try
                        {
                            store = Create(ctx);
                            // Runs synchronously on the calling thread, so this part of the async
                            // method blocks until the save finishes.
                            srd = store.SaveChanges(dataset, dscs, null, timeout, true);
                            if (pt != null) pt.AddSample("SaveChanges");
                            break;
                        }
                        catch (DataStoreSaveException e)
                        {
                            // A conflict is audited, its row errors are cleared and the data is
                            // saved once more. The retry counter is not used for this case.
                            if (e.HasErrors)
                            {
                                if (implFactory.Trace.IsTraceInformationEnabled)
                                    implFactory.Trace.TraceInformation(
                                        "Got update/delete data conflict when saving to DB.");
                                try
                                {
                                    // auditing first conflict
                                    HandleAudit(ctx, "conflict", dataset);
                                }
                                catch (Exception ex)
                                {
                                    // A failed conflict audit is traced and ignored, so the resave
                                    // still happens.
                                    if (implFactory.Trace.IsTraceInformationEnabled)
                                        implFactory.Trace.TraceError(ex, "Exception when writing conflict audit record.");
                                }

                                store = Create(ctx);
                                // A new store and cleared row errors give the resave a clean
                                // start.
                                ClearErrors(dataset);
                                try
                                {
                                    srd = await store.SaveChangesAsync(dataset, dscs, null, timeout, true);
                                }
                                catch (Exception ex)
                                {
                                    // The wrapper keeps the conflict exception as its inner
                                    // exception and puts only the resave failure's message in the
                                    // text.
                                    throw new ApplicationException("SaveChangesInDataSet Error 2: " + ex.Message, e);
                                }

                                break;
                            }

                            // Save errors without row conflicts are retried while under
                            // MaxRetryCnt and classified as retryable.
                            if (retryCnt < MaxRetryCnt &&
                                RetryableSqlExceptionMapper.IsRetryableException(e))
                            {
                                if (firstException == null)
                                    firstException = e;
                                implFactory.Trace.TraceError(e,
                                    "Exception when SAveChangesInDataSet. Will retry. :{0}", e.Message);
                            }
                            else
                            {
                                // The first retryable failure is attached to the final exception
                                // before it is rethrown.
                                StoreFirstException(e, firstException);
                                implFactory.Trace.TraceError(e, "SaveChangesInDataSet exception");
                                throw;
                            }
                        }

                        retryCnt++;
                    }

                    // The "user" audit is queued only after a successful save of a DataSet that
                    // has tables.
                    if (dataset.Tables.Count > 0)
                        HandleAudit(ctx, "user", dataset);
                    srd.Duration = tmu.Duration;
                    // Returns the sync data with the current time converted to UTC.
                    return new Tuple<SyncRowData, DateTime>(srd, DateTime.Now.ToUniversalTime());
                }
                finally
                {
                    if (pt != null) pt.Dispose();
                    // The caller's DataSet is disposed on every exit path, so it cannot be used
                    // after this call.
                    dataset.Dispose();
                }
            }
        }
    }
}
