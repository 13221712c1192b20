/*
 * Serves a cache client's replication session over WCF, with one instance per session, by running
 * stored procedures and SQL against the PRM database and handing results back as strings, out
 * values and exceptions. DoVersionCheck compares the client's reported versions with the server's
 * own and stops with an exception on any mismatch; GetProcessStartUpInfo and InitReplicationQueue
 * produce startup sync versions and upload or download queues; SetStatus,
 * UpdateReplicationStatusFromXML and RecordReplication write progress back. Most public methods
 * run inside a TaskManagerUsing scope, and most database calls make up to five attempts, with
 * ReplicationExceptionUtil.HandleRetry deciding after each failure whether to try again.
 * UpdateInitialReplicationStatus instead works through the _servers and _ru fields, so what it
 * sees can depend on earlier calls in the same session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using System.Text;
using System.Xml;
using cyviRix.Framework.Configuration;
using cyviRix.Framework.Core;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Net;
using cyviRix.Framework.Service;
using cyviRix.Framework.Util;
using Neo.Core;
using Neo.Database;
using ApplicationServer.Interfaces;
using cyviRix.Prm.BusinessObject;
using log4net;
using log4net.Appender;
using log4net.Filter;
using log4net.Layout;
using log4net.Core;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Replication;

namespace cyviRix.Framework.Replication
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public partial class ReplicationUtilities : IReplicationUtilities, IDisposable
    {
        private ReplicationSchedulerState _state;

        /// <summary>
        /// Server pair taken from the context array given to UpdateInitialReplicationStatus; its
        /// master server's PRM database is where that method writes.
        /// </summary>
        protected PRMServerPairContext _servers;

        /// <summary>
        /// Passed unchanged to ReplicationStatusInfo.SetOtherServerReplicationStatus when the other
        /// server's status is updated.
        /// </summary>
        private PRMReplicationUtil _ru;

        protected ILog _replicationLogger;

        /// <summary>
        /// Starts as Guid.Empty for each new session instance.
        /// </summary>
        private Guid _myUid = Guid.Empty;


        /// <summary>
        /// Creates a new instance of ReplicationUtilities.
        /// </summary>
        public ReplicationUtilities()
        {
         
        }

        /// <summary>
        /// Confirms that the versions of the AppServer and the
        /// CacheClient dictated by WCF are successful. 
        /// There are 3 checks are made:
        /// 1. Check PRM business object version
        /// 2. Check PRMFramework version
        /// 3. Check database version
        /// </summary>
        public void DoVersionCheck(IDBContext dbContext, string machineName, bool? checkSCTEnabled,
                                   string BusinessObjectVersion, string FrameworkVersion, string PRMDBVersion,
                                   ref string UpgradeXML)
        {
            // The whole check runs inside a TaskManagerUsing scope built from this type, the
            // method name, the context and the machine name; the scope is disposed on every exit,
            // including the version-mismatch exceptions thrown below.
            using (TaskManagerUsing tmusingreceive = new TaskManagerUsing(new TaskBase(this.GetType(), "DoVersionCheck",
                                                                                       dbContext, machineName, null),
                                                                          true))
            {
                // The runtime context supplies the server-side assembly and database versions;
                // with no context there is nothing to compare against, so the check fails at once.
                ServerRuntimeContext context = ServerRuntimeContext.CurrentRuntimeContext;
                if(context == null)
                    throw new ApplicationException("Failed to get server runtime context in Replication VersionCheck");

                // Upgrade activity goes to its own "Replication.Upgrade" logger at Info level,
                // separate from the application log used elsewhere.
                ILog autoUpgradeLogger = Logging.GetLogger("Replication.Upgrade", Level.Info);

                // Client upgrade XML is stored only when it is non-empty; the scalar from
                // PRMAutoUpgradeXML then replaces UpgradeXML, so the caller's ref variable gets
                // the server's reply, or null if the result is not a string.
                if (string.IsNullOrEmpty(UpgradeXML) == false)
                {
                    try
                    {
                        using (ObjectContext adminOC = dbContext.GetObjectContext("Replication.Upgrade", true, null))
                        {
                            DbObjectContextCommand cmd = new DbObjectContextCommand("PRMAutoUpgradeXML");
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.AddParameter("@name", machineName);
                            cmd.AddParameter("@upgradexml", UpgradeXML);
                            cmd.AddParameter("@type", (int)AutoUpgradeXMLUtil.UpgradeTaskType.AppServerVersionCheck);
                            UpgradeXML = adminOC.ExecuteScalar(cmd) as string;
                            autoUpgradeLogger.InfoFormat("server UpgradeXML {0}", UpgradeXML);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure storing the upgrade XML is only logged; the version comparison
                        // still runs, and UpgradeXML keeps the client's value because the
                        // assignment never happened.
                        autoUpgradeLogger.Error(e.Message, e);
                    }
                }
                else
                    autoUpgradeLogger.Info("UpgradeXML is blank");

                // 1. check business object assembly version
                string sPRMBOVersion = context.GetAssemblyVersion("cyviRix.Prm.BusinessObject.dll");
                // 2. check framework assembly version
                string sPRMFrameworkVersion = context.GetAssemblyVersion("Framework.dll");
                // 3. check database version
                string sPRMDBVersionServer = context.GetPRMDBVersion(dbContext);

                // Versions reported by the cache client, compared one by one against the server
                // values read just above.
                string sPRMBOVersionCacheClient = BusinessObjectVersion;
                string sPRMFrameworkVersionCacheClient = FrameworkVersion;
                string sPRMDBVersionCacheClient = PRMDBVersion;

                // Each mismatch appends its own line, so a client whose framework and database
                // both differ receives both lines in a single exception.
                string sError = string.Empty;

                // compare versions
                if (VersionCheck.CompareVersions(sPRMBOVersion, sPRMBOVersionCacheClient, false, true) == false)
                {
                    sError +=
                        string.Format(
                            "Unable to replicate - businessobject mismatch Server:{0} CacheClient:{1}\n",
                            sPRMBOVersion, sPRMBOVersionCacheClient);
                }
                // Assembly versions go through VersionCheck.CompareVersions with the same flags as
                // the business object check, rather than through plain equality.
                if (VersionCheck.CompareVersions(sPRMFrameworkVersion, sPRMFrameworkVersionCacheClient, false, true) ==
                    false)
                {
                    sError +=
                        string.Format("Unable to replicate - framework mismatch Server:{0} CacheClient:{1}\n",
                                      sPRMFrameworkVersion,
                                      sPRMFrameworkVersionCacheClient);
                }
                // Database versions are compared as exact strings, so "1.2" and "1.2.0" count as a
                // mismatch.
                if (sPRMDBVersionServer != sPRMDBVersionCacheClient)
                {
                    sError +=
                        string.Format("Unable to replicate - database mismatch Server:{0} CacheClient:{1}\n",
                                      sPRMDBVersionServer, sPRMDBVersionCacheClient);
                }

                // Any mismatch ends the method here, before the replication config is loaded or
                // change tracking is touched.
                if (string.IsNullOrEmpty(sError) == false)
                {
                    // When upgrade XML is present, it is the outer exception's first argument and
                    // the mismatch text travels in a nested exception; otherwise the mismatch text
                    // alone is used.
                    if (string.IsNullOrEmpty(UpgradeXML) == false)
                    {
                        throw new ReplicationVersionCheckException(UpgradeXML, new ReplicationVersionCheckException(sError));
                    }
                    throw new ReplicationVersionCheckException(sError);
                }

                // The replication rule config is reloaded only after all three versions have
                // matched.
                ReplicationRuleConfig.LoadReplicationConfig(dbContext, true);

                // A null or false checkSCTEnabled skips the change tracking step entirely.
                if (checkSCTEnabled.HasValue == true && checkSCTEnabled.Value == true)
                {
                    string table;
                    // Change tracking is checked and enabled here with force always false.
                    bool force = false;
                    // Tracking is enabled only when the check reports it is off, so a repeat call
                    // on an already enabled database does no enabling.
                    if (IsSqlChangeTrackingEnabled(dbContext, machineName, force, out table) == false)
                    {
                        EnableSqlChangeTracking(dbContext, machineName, force);
                    }
                }
            }
        }

        /// <summary>
        /// Return date of when the web service started, according to the client.
        /// If external change trackings enabled then returns list of database sync version for each database.
        /// </summary>
        public void GetProcessStartUpInfo(IDBContext dbContext, string machineName, bool saveIfNotExist,
                                          out DateTime processStartUpDateTime,
                                          out Dictionary<string, long> processStartUpSyncVersions)
        {
            // Uses the shared application logger, not the upgrade logger used by the version
            // check.
            ILog logger = Logging.MyAppLogger;
            using (TaskManagerUsing tmusingreceive = new TaskManagerUsing(
                       new TaskBase(this.GetType(),
                                    "GetProcessStartUpInfo",
                                    dbContext,
                                    machineName,
                                    null),
                       true))
            {
                string xmlcurrentChangeTrackingVersions = string.Empty;
                // Table entries in the validated replication config are grouped by their Suffix
                // attribute, so each distinct suffix yields one database element.
                XmlDocument xmlConfig = ReplicationRuleConfig.GetConfigXmlWithEntityMapValidation();

                //get all database names.
                List<IGrouping<string, XmlElement>> databaseTables =
                    xmlConfig.SelectNodes("tables/table").OfType<XmlElement>().GroupBy(s => s.GetAttribute("Suffix"))
                    .ToList();
                string databases = string.Empty;
                foreach (IGrouping<string, XmlElement> databasetable in databaseTables)
                {
                    // The first table of each group decides the database name, for example tables
                    // A and B with suffix "x" and table C with suffix "y" give two database
                    // elements; two suffixes that resolve to the same database give duplicate
                    // elements.
                    string tablename = databasetable.FirstOrDefault().GetAttribute("name");
                    string dbname = ReplicationConfigUtil.GetDBForTable(dbContext.Database, tablename);
                    if (string.IsNullOrEmpty(databases) == false)
                    {
                        databases += "\r\n";
                    }
                    databases += string.Format("<database name=\"{0}\" />", dbname);
                }
                // Wraps the list in a databases root; with no table groups the result is a root
                // holding only line breaks.
                databases = "<databases>\r\n" + databases + "\r\n</databases>";

                using (ObjectContext oc = dbContext.GetObjectContext(GetType().ToString(), true, null))
                {
                    // The local machine name, the client machine name, the database and the server
                    // are logged before the call so that a timeout can be traced to its target.
                    Logging.LogMessage(logger,
                                       String.Format("About to execute Replication_GetCurrentSyncVersionXML on EnviroMachineName = {0}, machineName = {1}, database = {2}, dbServer = {3}",
                                                     Environment.MachineName, machineName, dbContext.Database, dbContext.Server)
                                       , null);

                    DbObjectContextCommand cmd = null;
                    try
                    {
                        cmd = new DbObjectContextCommand("Replication_GetCurrentSyncVersionXML");
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Timeout = 1800;
                        cmd.AddParameter("@URL", machineName);
                        cmd.AddParameter("@dbNameXML", databases);
                        // saveIfNotExist is passed straight to the procedure, which decides
                        // whether missing startup info is stored.
                        cmd.AddParameter("@saveIfNotExist", saveIfNotExist);

                        // the stored procedure returns xml
                        xmlcurrentChangeTrackingVersions = oc.ExecuteScalar(cmd) as string;
                        // The null check only guards the log message; the parse further down still
                        // needs the procedure to have returned an XML string.
                        if (xmlcurrentChangeTrackingVersions != null)
                        {
                            Logging.LogMessage(logger,
                                               String.Format("processStartUpXML = {0}", xmlcurrentChangeTrackingVersions)
                                               , null);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Failures are logged with the same machine and database details, then
                        // rethrown, so no partial out values are produced.
                        Logging.LogException(logger,
                                             String.Format("Error: {0} -- EnviroMachineName = {1}, machineName = {2}, database = {3}, dbServer = {4}",
                                                           exception.Message,
                                                           Environment.MachineName, machineName, dbContext.Database, dbContext.Server)
                                             , exception);
                        throw;
                    }
                    finally
                    {
                        // The command reference is cleared in finally on both the success and
                        // failure paths.
                        cmd = null;
                    }
                }
                // Built fresh on each call; it holds one entry per database name read from the
                // procedure's XML.
                processStartUpSyncVersions = new Dictionary<string, long>();

                XmlDocument cmdResultXml = new XmlDocument();
                // Parsing assumes the returned XML has a startupinfo root carrying a datetime
                // attribute and nested syncversion/databases/database elements.
                cmdResultXml.LoadXml(xmlcurrentChangeTrackingVersions);
                XmlElement container = (XmlElement)cmdResultXml.SelectSingleNode("startupinfo");
                // The startup time is read with DateTime.Parse, so a missing or badly formatted
                // datetime attribute throws here.
                processStartUpDateTime = DateTime.Parse(container.GetAttribute("datetime"));
                List<XmlElement> versions =
                    container.SelectNodes("syncversion/databases/database").OfType<XmlElement>().ToList();
                foreach (XmlElement version in versions)
                {
                    string dbname = version.GetAttribute("name");
                    // Only the first element for each database name is kept, and elements without
                    // a syncversion attribute are left out of the dictionary.
                    if (processStartUpSyncVersions.ContainsKey(dbname) == false &&
                        version.HasAttribute("syncversion") == true)
                    {
                        // A value that does not parse as a long is stored as -1, for example
                        // syncversion="abc" on database "a" gives the entry a = -1.
                        long syncversion = -1;
                        if (long.TryParse(version.GetAttribute("syncversion"), out syncversion) == false)
                            syncversion = -1;
                        processStartUpSyncVersions.Add(dbname, syncversion);
                    }
                }
            } // using
        }

        /// <summary>
        /// Create upload/download queue to queue up all changes need to be sent.
        /// Return Result xml string which is something similar to "&lt;data&gt;&lt;db name="demo_bjmc_adt" totalitems="49" /&gt;&lt;/data&gt;"
        /// </summary>
        public void InitReplicationQueue(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isUpload, out string response)
        {
            // Starting empty lets the fallback below run when the queue statement returns no row
            // or a null Status.
            response = string.Empty;
            using (TaskManagerUsing tmusingreceive = new TaskManagerUsing(new TaskBase(this.GetType(),
                                                                                       "InitReplicationQueue",
                                                                                       dbContext,
                                                                                       machineName,
                                                                                       null),
                                                                          true))
            {
                ILog logger = Logging.MyAppLogger;
                String sqlText = String.Empty;
                // The queue name depends only on isUpload and is used in the log messages.
                string queueName = ReplicationConfigUtil.QueueType(isUpload);
                Logging.LogMessage(logger,
                                   string.Format("{0}::About to create {1} queue, cache machine=[{2}].",
                                                 GetType().ToString(), queueName, machineName)
                                   , null);

                //get last successful synch version and datetime
                DateTime? lastSuccessfulSynchDateTime;
                long? lastSuccessfulSynchVersion;
                bool? lastSuccessfulSynchForced;
                DateTime? lastUnsuccessfulSynchDateTime;
                long? lastUnsuccessfulSynchVersion;
                bool? lastUnsuccessfulSynchForced;
                DateTime? firstInitialSyncDateTime;
                long? firstInitialSyncVersion;
                int? lastRecordReplicatedId;

                // Last successful and unsuccessful sync details are read once, before the retry
                // loop, so every attempt builds its SQL from the same values.
                GetTableChangeTrackingInfo(dbContext, machineName, cacheMachineUid,
                                           out lastSuccessfulSynchDateTime, out lastSuccessfulSynchVersion, out lastSuccessfulSynchForced,
                                           out lastUnsuccessfulSynchDateTime, out lastUnsuccessfulSynchVersion, out lastUnsuccessfulSynchForced,
                                           out firstInitialSyncDateTime, out firstInitialSyncVersion,
                                           out lastRecordReplicatedId,
                                           logger);

                // Up to five attempts; a success leaves through the break, and a failure rethrows
                // when HandleRetry says the attempt count or error type allows no retry.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        // Each attempt runs inside a WCFChannelOperationContext that is given
                        // faultedHandler for both of its handler arguments.
                        using(new WCFChannelOperationContext(faultedHandler, faultedHandler))
                        {
                            // A raw SqlConnection is opened here because GenerateSql builds its
                            // SqlCommand against this connection.
                            using (SqlConnection conn = new SqlConnection(dbContext.ConnectString))
                            {
                                conn.Open();
                                using (SqlCommand cmd = GenerateSql(dbContext, conn, cacheMachineUid, isUpload, lastSuccessfulSynchDateTime,
                                                                    lastSuccessfulSynchVersion, lastSuccessfulSynchForced,
                                                                    lastUnsuccessfulSynchDateTime,
                                                                    lastUnsuccessfulSynchVersion, lastUnsuccessfulSynchForced,
                                                                    firstInitialSyncDateTime, firstInitialSyncVersion, lastRecordReplicatedId))
                                {
                                    SqlDataReader rdr = null;
                                    try
                                    {
                                        // The SQL text is captured before execution so the outer
                                        // catch can log the statement that failed.
                                        sqlText = cmd.CommandText;
                                        // Only the first result set is requested, and only its
                                        // first row's Status column is read into response.
                                        rdr = cmd.ExecuteReader(CommandBehavior.SingleResult);
                                        if (rdr.Read())
                                        {
                                            int status = rdr.GetOrdinal("Status");
                                            if (rdr.IsDBNull(status) == false)
                                            {
                                                response = rdr.GetString(status);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // On any failure the command is cancelled, and errors from
                                        // Cancel are swallowed so the original exception is the
                                        // one rethrown.
                                        try
                                        {
                                            cmd.Cancel();
                                        }
                                        catch
                                        {
                                        }
                                        throw;
                                    }
                                    finally
                                    {
                                        // The reader is disposed before the command and the
                                        // connection are disposed by their using blocks.
                                        if (rdr != null)
                                        {
                                            rdr.Dispose();
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                    catch (Exception e)
                    {
                        // Every failed attempt is logged with the queue name, the machine and the
                        // SQL text before the retry decision is made.
                        Logging.LogException(logger,
                                             string.Format("Error occurs in {0} while create [{1}] queue for [{2}]. Sql statememt={3}",
                                                           GetType().ToString(),
                                                           queueName, machineName,
                                                           sqlText)
                                             , e);

                        if (ReplicationExceptionUtil.HandleRetry(e, i) == false)
                            throw;
                    }
                }

                //in case of the statement is executed again, get the 
                //value from queue info table
                if (string.IsNullOrEmpty(response))
                {
                    // Same five-attempt pattern, but here a failure that may not be retried ends
                    // the loop instead of throwing, leaving response empty.
                    for (int i = 0; i < 5; i++)
                    {
                        try
                        {
                            using (new WCFChannelOperationContext(faultedHandler, faultedHandler))
                            {
                                using (ObjectContext oc = dbContext.GetObjectContext(GetType().ToString(), true, null))
                                {
                                    DbObjectContextCommand cmd = null;
                                    try
                                    {
                                        cmd = new DbObjectContextCommand("Replication_LoadReplicationStatusXML");
                                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                                        cmd.Timeout = 1800;
                                        cmd.AddParameter("@cacheMachineUid", cacheMachineUid);
                                        // The queue direction picks UploadQueue or DownloadQueue
                                        // as the status type to load.
                                        cmd.AddParameter("@statusType", isUpload
                                                                     ? (int)ReplicationStatusType.UploadQueue
                                                                     : (int)ReplicationStatusType.DownloadQueue);
                                        response = oc.ExecuteScalar(cmd) as string;
                                    }
                                    finally
                                    {
                                        cmd = null;
                                    }
                                }
                            }
                            break;
                        }
                        catch (Exception e)
                        {
                            if (ReplicationExceptionUtil.HandleRetry(e, i) == false)
                                break;
                        }
                    }
                }

                // The item total is derived from the response text by QueueItemTotal and is used
                // here only for the success log line.
                int? queueItemTotal = ReplicationConfigUtil.QueueItemTotal(isUpload, response);

                Logging.LogMessage(logger,
                                   string.Format("{0}::{1} queue created successful, cache machine=[{2}], queue item total={3}. Response={4}",
                                                 GetType().ToString(),
                                                 queueName, machineName, queueItemTotal.Value,
                                                 response)
                                   , null);
            }
        }

        /// <summary>
        /// Set status after upload/download queue.
        /// Return Result xml string which is something similar to "&lt;data&gt;&lt;db name="demo_bjmc_adt" totalitems="49" /&gt;&lt;/data&gt;"
        /// </summary>
        public string SetStatus(IDBContext dbContext, string machineName, Guid cacheMachineUid, string url,
                                string status, DateTime? dateToLog, ReplicationStatusType statusType)
        {
            // Stays empty unless a call succeeds; a non-string scalar result turns it into null.
            string _return = string.Empty;
            using (TaskManagerUsing tmusingreceive = new TaskManagerUsing(
                       new TaskBase(this.GetType(),
                                    "SetStatus",
                                    dbContext,
                                    machineName,
                                    null),
                       true))
            {
                // Up to five attempts; when HandleRetry allows a retry on the fifth attempt as
                // well, the loop simply ends and the empty string is returned.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        using(new WCFChannelOperationContext(faultedHandler, faultedHandler))
                        {
                            using (ObjectContext oc = dbContext.GetObjectContext(GetType().ToString(), true, null))
                            {
                                DbObjectContextCommand cmd = null;
                                try
                                {
                                    cmd = new DbObjectContextCommand("Replication_SetStatus");
                                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                                    cmd.Timeout = 1800;
                                    cmd.AddParameter("@cacheMachineUid", cacheMachineUid);
                                    cmd.AddParameter("@url", url);
                                    cmd.AddParameter("@status", status);
                                    // A missing dateToLog is sent as DBNull, so the procedure
                                    // receives SQL NULL instead of a default date.
                                    if (dateToLog.HasValue)
                                    {
                                        cmd.AddParameter("@dateToLog", dateToLog.Value);
                                    }
                                    else
                                    {
                                        cmd.AddParameter("@dateToLog", DBNull.Value);
                                    }
                                    // The status type is sent as its integer value.
                                    cmd.AddParameter("@statusType", (int)statusType);
                                    _return = oc.ExecuteScalar(cmd) as string;
                                }
                                finally
                                {
                                    cmd = null;
                                }
                            }
                        }
                        break;
                    }
                    catch (Exception e)
                    {
                        if (ReplicationExceptionUtil.HandleRetry(e, i) == false)
                            throw;
                    }
                }
            }

            return _return;
        }

        /// <summary>
        /// The cacheMachineUid argument is replaced below, so the value passed in has no effect on
        /// what is updated.
        /// </summary>
        public void UpdateInitialReplicationStatus(Guid cacheMachineUid, IContext[] context)
        {
            // The first PRMServerPairContext in the array wins; when there is none, _servers keeps
            // whatever an earlier call in this session stored.
            foreach (var con in context)
            {
                if (con is PRMServerPairContext)
                {
                    this._servers = (PRMServerPairContext)con;
                    break;
                }
            }

            // The uid is recomputed from the server pair, then validated; an invalid uid returns
            // with nothing written.
            cacheMachineUid = this.GetCacheMachineUid(_servers);
            if (ReplicationStatusInfo.IsValidCacheMachineUid(_servers, cacheMachineUid) == false)
                return;


            string _ret = string.Empty;
            // Writes go to the master server's PRM database through one object context that is
            // shared by all attempts.
            using (ObjectContext oc = this._servers.MasterServer.PrmDatabase.GetObjectContext("ReplicationStatusInfo.UpdateInitialReplicationStatus", true, null))
            {
                // Unlike the other methods, these attempts run without a TaskManagerUsing scope or
                // a WCFChannelOperationContext.
                for (int i = 0; i < 5; i++)
                {
                    // The result is cleared before each attempt so a failed attempt leaves no
                    // stale value behind.
                    _ret = string.Empty;
                    DbObjectContextCommand dbc = new DbObjectContextCommand();
                    try
                    {
                        // Sent as inline EXEC text with a named parameter instead of as a stored
                        // procedure command type.
                        dbc.Command = "EXEC Replication_UpdateRS_InitialReplicationCompletedDate @cacheMachineUid";
                        dbc.AddParameter("@cacheMachineUid", cacheMachineUid);
                        _ret = oc.ExecuteScalar(dbc) as string;
                        break;
                    }
                    catch (Exception e)
                    {
                        if (ReplicationExceptionUtil.HandleRetry(e, i) == false)
                            throw;

                        // The error is logged only when HandleRetry allows another attempt; a
                        // failure that may not be retried is rethrown without this log entry.
                        Logging.LogError(this.Logger, "Exception occurs while update initial replication completed date in cache server.", e);
                    }
                    finally
                    {
                        dbc = null;
                    }
                }
            }

            // The other server's replication status is updated with the returned text even when it
            // is empty, for example after five attempts that were all retried.
            ReplicationStatusInfo.SetOtherServerReplicationStatus(this._servers,
                                                                   cacheMachineUid,
                                                                   false,
                                                                   _ret,
                                                                   ReplicationStatusType.Replication,
                                                                   this._ru,
                                                                   this.Logger);
        }


        /// <summary>
        /// Record replication status in db and log out messages
        /// </summary>
        public void UpdateReplicationStatusFromXML(IDBContext dbContext, string machineName, Guid cacheMachineUid, string status, ReplicationStatusType statusType)
        {
            // The update runs inside a TaskManagerUsing scope named
            // "UpdateReplicationStatusFromXML" for this machine.
            using (TaskManagerUsing tmusingreceive = new TaskManagerUsing(new TaskBase(this.GetType(), "UpdateReplicationStatusFromXML", dbContext, machineName, null), true))
            {
                // Up to five attempts; failures that may not be retried are rethrown to the
                // caller.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        using(new WCFChannelOperationContext(faultedHandler, faultedHandler))
                        {
                            using (ObjectContext oc = dbContext.GetObjectContext(GetType().ToString(), true, null))
                            {
                                DbObjectContextCommand cmd = null;
                                try
                                {
                                    cmd = new DbObjectContextCommand("Replication_UpdateReplicationStatusFromXML");
                                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                                    cmd.Timeout = 1800;
                                    // The status text is passed as given, together with the cache
                                    // machine uid and the integer status type.
                                    cmd.AddParameter("@cacheMachineUid", cacheMachineUid);
                                    cmd.AddParameter("@status", status);
                                    cmd.AddParameter("@statusType", (int)statusType);
                                    // Executed as a non-query, so nothing from the procedure is
                                    // returned to the caller.
                                    oc.ExecuteNonQuery(cmd);
                                }
                                finally
                                {
                                    cmd = null;
                                }
                            }
                        }
                        break;
                    }
                    catch (Exception e)
                    {
                        if (ReplicationExceptionUtil.HandleRetry(e, i) == false)
                            throw;
                    }
                }
            }
        }


        /// <summary>
        /// Record replication status in db and log out messages
        /// </summary>
        /// <returns>New replicationqueue uid</returns>
        public string RecordReplication(IDBContext dbContext, string machineName,
                                        bool isUpload, Guid replicationQueueUid, DateTime syncDate,
                                        object lastCopiedObject, ReplicationQueueStatus status,
                                        string deletedItems,
                                        string failedToCommitItems,
                                        string updateFilters,
                                        string description,
                                        long syncReceivedAnchor,
                                        DateTime? externalSyncDate,
                                        long? lastCopiedObjectSyncReceivedAnchor,
                                        DateTime? lastCopiedObjectModifiedDate,
                                        bool? hasErrorDescription
                                        )
        {
            // Stays empty unless the procedure call succeeds; a non-string scalar result turns it
            // into null.
            string _return = string.Empty;
            using (TaskManagerUsing tmusingreceive = new TaskManagerUsing(new TaskBase(this.GetType(), "RecordReplication", dbContext, machineName, null), true))
            {
                // Up to five attempts, each inside a WCFChannelOperationContext; failures that may
                // not be retried are rethrown.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        using(new WCFChannelOperationContext(faultedHandler, faultedHandler))
                        {
                            using (ObjectContext oc = dbContext.GetObjectContext(GetType().ToString(), true, null))
                            {
                                DbObjectContextCommand cmd = null;
                                try
                                {
                                    cmd = new DbObjectContextCommand("Replication_RecordReplication");
                                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                                    cmd.Timeout = 1800;
                                    cmd.AddParameter("@replicationQueueUid", replicationQueueUid);
                                    // syncDate is converted to UTC before sending, while
                                    // externalSyncDate and lastCopiedObjectModifiedDate are sent
                                    // without conversion.
                                    cmd.AddParameter("@syncDate", syncDate.ToUniversalTime());
                                    // The last copied object is passed as a raw object parameter,
                                    // without any null or empty handling.
                                    cmd.AddParameter("@lastCopiedObject", lastCopiedObject);

                                    cmd.AddParameter("@status", (int)status);
                                    // Empty or null deleted-item and update-filter strings both
                                    // become SQL NULL.
                                    cmd.AddParameter("@deletedItems", !string.IsNullOrEmpty(deletedItems)
                                                                          ? (object)deletedItems
                                                                          : DBNull.Value);
                                    cmd.AddParameter("@updateFilters", !string.IsNullOrEmpty(updateFilters)
                                                                          ? (object)updateFilters
                                                                          : DBNull.Value);
                                    // The description is sent as it is, so a null or empty
                                    // description reaches the procedure unchanged.
                                    cmd.AddParameter("@statusText", description);
                                    cmd.AddParameter("@syncReceivedAnchor", syncReceivedAnchor);
                                    cmd.AddParameter("@isUpload", isUpload);
                                    // Each optional value below becomes its underlying value when
                                    // set and DBNull when null.
                                    cmd.AddParameter("@externalSyncDate",
                                                     externalSyncDate.HasValue
                                                         ? externalSyncDate.Value
                                                         : (object)DBNull.Value);
                                    cmd.AddParameter("@lastCopiedObjectSyncReceivedAnchor",
                                                     lastCopiedObjectSyncReceivedAnchor.HasValue
                                                         ? lastCopiedObjectSyncReceivedAnchor.Value
                                                         : (object)DBNull.Value);
                                    cmd.AddParameter("@lastCopiedObjectModifiedDate",
                                                     lastCopiedObjectModifiedDate.HasValue
                                                         ? lastCopiedObjectModifiedDate.Value
                                                         : (object)DBNull.Value);
                                    cmd.AddParameter("@hasErrorDescription",
                                                     hasErrorDescription.HasValue
                                                         ? hasErrorDescription.Value
                                                         : (object)DBNull.Value);
                                    // the stored procedure returns xml
                                    _return = oc.ExecuteScalar(cmd) as string;
                                }
                                finally
                                {
                                    cmd = null;
                                }
                            }
                        }
                        break;
                    }
                    catch (Exception e)
                    {
                        if (ReplicationExceptionUtil.HandleRetry(e, i) == false)
                            throw;
                    }
                }
            }

            // When HandleRetry allows a retry on the fifth attempt as well, the loop ends without
            // success and the empty string is returned.
            return _return;
        }

    }
}
