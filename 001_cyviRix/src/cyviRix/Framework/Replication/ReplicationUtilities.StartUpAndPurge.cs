/*
 * Drives the log-on and patient-purge side of replication between a cache server and a master
 * server. DoPurge works out both machines' names and reads the process start-up info and a
 * row-limit XML document from the master. It then sends the purge candidates to the master in
 * batches, in PurgeDate order. HandleLoginAndRegister runs the log-on sequence in a fixed order:
 * register, reload rules, check change tracking and versions, stamp the log-on status, then, once
 * global replication is done, validate the cache machine's configuration. Most database and WCF
 * calls get up to five attempts, and ReplicationExceptionUtil.HandleRetry decides whether a
 * failure is rethrown. LoadPatientsToPurge runs one SQL batch that turns a patient XML list into
 * an XML list of patient ids to delete.
 */
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Net;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Replication;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using Dapper;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Replication;

namespace cyviRix.Framework.Replication
{
    using Neo.Core;
    using Neo.Database;
    using System.Net.Http;
    using System.ServiceModel;
    using global::ApplicationServer.Interfaces;

    #region Replicaton Utilities class

    public partial class ReplicationUtilities : IReplicationUtilities, IDisposable
    {
        /// <summary>
        /// Returns the reply from the last GetPatientsToPurge batch. It returns an empty string
        /// when patients is null or empty, when no table elements are found, or when a batch comes
        /// out empty. The incoming patientsToPurgeXML value is cleared on entry.
        /// </summary>
        public string DoPurge(string patients, PRMServerPairContext _servers, PRMReplicationUtil _ru,
            log4net.ILog logger, string patientsToPurgeXML)
        {
            patientsToPurgeXML = string.Empty;

            var remoteMachineName = string.Empty;
            var machineName = string.Empty;

            // Both names are cut to the text before the first dot, and an IP address is first
            // resolved through DNS (see getRootServerName).
            machineName = getRootServerName(_servers.CacheServer.Server);
            remoteMachineName = getRootServerName(_servers.MasterServer.Server);

            // When the cache is addressed as localhost and this process is not on the master's
            // machine, the local DNS host name is used as the cache machine name.
            if (_servers.CacheServer.Server.ToUpper() == "LOCALHOST" && Environment.MachineName.ToUpper() != remoteMachineName.ToUpper())
            {
                machineName = Dns.GetHostName();
            }

            // Same rule in the other direction: a localhost master seen from a machine other than
            // the cache machine takes the local DNS host name.
            if (_servers.MasterServer.Server.ToUpper() == "LOCALHOST" && Environment.MachineName.ToUpper() != machineName.ToUpper())
            {
                remoteMachineName = Dns.GetHostName();
            }

            // The name can still be localhost here. For example, with the master set to BOX1, the
            // cache set to localhost and the process running on BOX1, neither branch above fires,
            // so the data source of the cache connection string is used instead.
            if (machineName.ToUpper() == "LOCALHOST")
            {
                //if localhost, get the server name from the replication data base
                var dbConn = new DbConnectionStringBuilder {ConnectionString = _servers.CacheServer.PrmDatabase.ConnectString};
                machineName = dbConn["data source"].ToString();
            }

            // The early return comes after name resolution, so the DNS lookups above still run for
            // an empty input.
            if (string.IsNullOrEmpty(patients))
            {
                return patientsToPurgeXML;
            }

            // Defaults only; GetProcessStartUpInfo below overwrites both.
            DateTime processStartupDateTime = DateTime.UtcNow;
            Dictionary<string, long> processStartupSyncVersions = null;

            XmlDocument toPurgeDoc = new XmlDocument();
            XmlDocument maxRowsToPurgeDoc = new XmlDocument();
            List<XmlElement> tablesToPurge = null;

            try
            {
                var notSet = false;
                var rootServerName = string.Empty;
                // Read once and reused for every batch sent to the master.
                var cacheMachineUid = GetCacheMachineUid(_servers);

                // Has its own five-attempt retry loop, and an exception it rethrows ends DoPurge
                // before any batch is sent.
                GetProcessStartUpInfo(true, _servers, out notSet,
                    out processStartupDateTime, out processStartupSyncVersions);

                // Up to five attempts to fetch this machine's row-limit XML from the master; a
                // LoadXml failure on the returned text counts as a failed attempt. If HandleRetry
                // absorbs all five, maxRowsToPurgeDoc is left unloaded.
                for (var j = 0; j < 5; j++)
                {
                    try
                    {
                        rootServerName = MaxRowsToRetry(_servers.MasterServer.PrmDatabase, machineName);
                        maxRowsToPurgeDoc.LoadXml(rootServerName);

                        break;
                    }
                    catch (Exception exception)
                    {
                        if (!ReplicationExceptionUtil.HandleRetry(exception, j)) throw;
                    }
                }

                // Malformed patients XML throws XmlException here, outside any retry loop, and the
                // exception reaches the caller.
                toPurgeDoc.LoadXml(patients);

                //replicate in the date purge date sequence
                tablesToPurge = (from s in toPurgeDoc.SelectNodes("tables/table").OfType<XmlElement>()
                                 orderby s.GetAttribute("PurgeDate")
                                 select s).ToList();
                // The sort above compares the PurgeDate attribute as text, so the order is
                // chronological only when the dates use a sortable format such as ISO 8601.
                if (tablesToPurge == null || tablesToPurge.Count() <= 0) return patientsToPurgeXML;

                // Starting batch size only; MaxRows replaces it on the first pass. The outer index
                // and the shrinking tablesToPurge list advance together. Example with 600 elements
                // and a size of 250: batches of 250, 250 and 100 are sent, then i reaches 750 and
                // the loop stops.
                var maxRowsToPurge = 250;
                // True means the batch size must be read again from MaxRows before the next Take.
                // It is cleared after one read so later batches reuse the size, and it is set
                // again after an XmlException.
                var download = true;
                var totalToPurge = tablesToPurge.Count();
                for (var i = 0; i < totalToPurge; i += maxRowsToPurge)
                {
                    //handle wrap around of maxRows determined from the priority of the individual tables
                    var wrapMaxRows = maxRowsToPurge;

                    // Reset for each batch, so a null after the retry loop means no batch was
                    // taken.
                    List<XmlElement> toPurge = null;
                    for (var retries = 0; retries < 5; retries++)
                    {
                        try
                        {
                            if (download)
                            {
                                // wrapMaxRows is passed by reference, and the batch size becomes
                                // the smaller of MaxRows' result and wrapMaxRows' value after the
                                // call.
                                maxRowsToPurge = ReplicationDataRetriever.MaxRows("PatientPurge", retries,
                                    maxRowsToPurgeDoc, ref wrapMaxRows, logger);
                                maxRowsToPurge = Math.Min(maxRowsToPurge, wrapMaxRows);
                                download = false;
                            }

                            // A size of zero or less leaves toPurge null, and the next check then
                            // returns the previous batch's result.
                            if (maxRowsToPurge > 0)
                            {
                                toPurge = tablesToPurge.Take(maxRowsToPurge).ToList();
                            }

                            // Ends the whole purge, returning whatever the previous batch
                            // produced.
                            if (toPurge == null || toPurge.Count() <= 0) return patientsToPurgeXML;


                            //translate the toBeSearched tables into xml string and hook it in the global xml doc
                            var tableToPurgeXML = toPurge.Select(s => "\t" + s.OuterXml + "\r\n")
                                .Aggregate((current, next) => current + next);
                            // Wraps the tab-indented, line-separated elements in a tables root.
                            // Aggregate needs at least one element, which the check above
                            // guarantees.
                            tableToPurgeXML = string.Format("<{0}>\r\n{1}</{0}>", "tables", tableToPurgeXML);

                            // A fresh ReplicationUtilities instance is created and disposed for
                            // each batch call.
                            using (var util = new ReplicationUtilities())
                            {
                                // Each batch overwrites the result, so only the final batch's
                                // reply reaches the caller.
                                patientsToPurgeXML = util.GetPatientsToPurge(_servers.MasterServer.PrmDatabase,
                                    machineName, cacheMachineUid, tableToPurgeXML);
                            }

                            break;
                        }
                        catch (Exception e)
                        {
                            // Fatal exceptions and any exception that is not an XmlException are
                            // rethrown. An XmlException leads to another attempt on the same
                            // batch.
                            if (ReplicationExceptionUtil.IsFatalException(e) ||
                                !PRMReplicationUtil.IsExceptionOfType(e, typeof (XmlException)) ||
                                retries > 4)
                            {
                                if (PRMReplicationUtil.IsExceptionOfType(e, typeof(XmlException)) && retries > 4)
                                {
                                    Util.Logging.LogException(logger, "Max retry on XmlException exceeded.", e);
                                    return patientsToPurgeXML;
                                }

                                throw;
                            }
                            // Makes the next attempt call MaxRows again, possibly with a different
                            // size for the same batch.
                            download = true;
                        }
                    }

                    // If all five attempts ended in XmlException, toPurge still holds the taken
                    // batch. It is removed anyway, and the loop moves on without a reply for it.
                    if (toPurge != null)
                    {
                        // Sent elements are matched against the remaining list by their OuterXml
                        // text, not by node identity.
                        tablesToPurge = tablesToPurge.Except(toPurge, (s, t) =>
                        {
                            return s.OuterXml.Equals(t.OuterXml);
                        }).ToList();
                    }
                }
            }
            finally
            {
                // Runs on success and on exception alike, dropping references to the start-up
                // versions and the table list.
                processStartupSyncVersions = null;
                tablesToPurge = null;
            }

            return patientsToPurgeXML;
        }

        /// <summary>
        /// Runs the steps in a fixed order: registration, rule reload, version check, log-on
        /// status, then validation. It returns without validating while global replication is not
        /// done, and throws ReplicationConfigurationException when this machine has no uid in the
        /// cache database.
        /// </summary>
        public void HandleLoginAndRegister(PRMServerPairContext servers, PRMReplicationUtil _ru,
            log4net.ILog logger)
        {
            //add the machine into our internal list if it is not there yet, get the cyviRix assigned id
            Register.HandleLoginAndRegister(servers);

            //get the latest renaming rules
            cyviRix.Framework.NeoWrapper.ReplicationRuleConfig.LoadReplicationConfig(servers.MasterServer.PrmDatabase, true);

            // _ru is passed by value, so an instance created here is used only inside this call.
            if (_ru == null)
            {
                //init the replication utility - loads the meta data from the local DB
                _ru = PRMReplicationUtil.Instance(servers);
            }

            //check versions here - both cache and master

            DoVersionCheck(servers);

            // The log-on time is written in UTC after the version check, so a failed check throws
            // before any status is written.
            ReplicationStatusInfo.SetLogonAtStatus(servers, GetCacheMachineUid(servers), DateTime.UtcNow, _ru, logger);

            // Validate cache machine config when initial sync is done
            var machineName = Environment.MachineName;
            Guid machineUid = Guid.Empty;
            bool initialReplDone = false;

            // The cache context is opened only for the two reads and is disposed before the
            // master-side validation below.
            using (var dbContext = servers.CacheServer.PrmDatabase.GetObjectContext(GetType().ToString(), true))
            {
                initialReplDone = ReplicationClientRegistration.IsGlobalReplicationDone(dbContext);
                // Before the initial global replication completes, log-on ends here with no uid
                // check or validation.
                if (!initialReplDone) return;

                machineUid = _ru.GetMachineUid(machineName, dbContext);
            }

            // Guid.Empty from GetMachineUid means the current machine name was not found in the
            // cache database.
            if (machineUid.Equals(Guid.Empty))
            {
                var msg = string.Format(
                    "Cache machine '{0}' does not exist in '{1}' database, '{2}' server.",
                    machineName, servers.CacheServer.PrmDatabase.Database, servers.CacheServer.Server);

                throw new ReplicationConfigurationException(msg);
            }

            // Reached only when initial replication is done and this machine is registered in the
            // cache database.
            ValidateCacheMachineConfiguration(servers, logger);
        }

        /// <summary>
        /// The outputs are set to defaults first: false, the current UTC time and null versions.
        /// Each attempt then reads the start-up info and the conflict-message setting together. If
        /// HandleRetry absorbs all five failures, the outputs keep the defaults or whatever a
        /// partly finished attempt wrote.
        /// </summary>
        protected void GetProcessStartUpInfo(bool isUpload, PRMServerPairContext _servers,
            out bool skipCreateConflictMessage, out DateTime processStartupDateTime,
            out Dictionary<string, long> processStartupSyncVersions)
        {
            skipCreateConflictMessage = false;
            processStartupDateTime = DateTime.UtcNow;
            processStartupSyncVersions = null;

            //check for process startupdatetime and sync version here
            for (var i = 0; i < 5; i++)
            {
                try
                {
                    using (var util = new ReplicationUtilities())
                    {
                        util.GetProcessStartUpInfo(_servers.MasterServer.PrmDatabase, _servers.CacheServer.Server,
                            true, out processStartupDateTime, out processStartupSyncVersions);
                    }

                    // Runs in the same attempt as the start-up read, so a failure here repeats
                    // both reads on the next attempt.
                    GetCreateConflictMessageSettingFromMasterServer(_servers, out skipCreateConflictMessage);
                    break;
                }
                catch (Exception exception)
                {
                    if (!ReplicationExceptionUtil.HandleRetry(exception, i)) throw;
                }
            }
        }

        /// <summary>
        /// Requires a server runtime context. It makes sure SQL Server change tracking is on for
        /// the cache database, then, when the pair asks for it, has the master run its version
        /// check over WCF.
        /// </summary>
        protected void DoVersionCheck(PRMServerPairContext servers)
        {
            var currentServerRuntime = ServerRuntimeContext.CurrentRuntimeContext;
            if (currentServerRuntime == null)
            {
                throw new ApplicationException("Failed to get server runtime context - required for replication VersionCheck");
            }

            bool skipCheck = false;
            using (var util = new ReplicationUtilities())
            {
                //Check the Cache DB to see if sql change tracking is enabled.
                //If the cache database is not, check the setting from the
                //Master DB and enable it to the Cache DB accordingly.
                bool mustThrow = true;
                string errMessage = string.Empty;
                // When tracking is off on the cache, the retention period and the list of excluded
                // tables are fetched from the master and then applied to the cache database. Each
                // step gets five attempts.
                if (!util.IsSqlChangeTrackingEnabled(servers.CacheServer.PrmDatabase, Environment.MachineName, mustThrow, out errMessage))
                {
                    var retentionPeriod = 0;
                    var tableToDisableSqlChangeTrackingXML = string.Empty;
                    skipCheck = false;

                    for (var i = 0; i < 5; i++)
                    {
                        WCFClientChannel<IReplicationUtilities> client = null;
                        try
                        {
                            client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
                            // The out values are assigned inside the lambda, so they reach the
                            // locals only when the remote call completes.
                            WCFConnectionCache.Invoke<IReplicationUtilities>(service => service.GetChangeTrackingSetting(servers.MasterServer.PrmDatabase, mustThrow, out retentionPeriod, out tableToDisableSqlChangeTrackingXML), client);
                            break;
                        }
                        catch (Exception exception)
                        {
                            // Records whether this failure requires the connection to be disposed
                            // and closed. The finally block passes the flag by reference to
                            // DisposeConnection after every attempt, whether it succeeded or
                            // failed.
                            skipCheck = ReplicationExceptionUtil.IsDisposeAndCloseConection(exception);
                            if (!ReplicationExceptionUtil.HandleRetry(exception, i)) throw;
                        }
                        finally
                        {
                            client = DisposeConnection(client, ref skipCheck);
                        }
                    }

                    //enable the sql change tracking accordingly
                    for (var i = 0; i < 5; i++)
                    {
                        try
                        {
                            // If the fetch loop ended with every failure absorbed, this call still
                            // runs with a retention period of 0 and an empty table XML.
                            util.EnableSqlChangeTrackingWithOverrideSetting(servers.CacheServer.PrmDatabase, Environment.MachineName,
                                mustThrow, retentionPeriod, tableToDisableSqlChangeTrackingXML);

                            break;
                        }
                        catch (Exception exception)
                        {
                            if (!ReplicationExceptionUtil.HandleRetry(exception, i)) throw;
                        }
                    }
                }
            }

            if (servers.ReplicationVersionCheck)
            {
                // Cleared because the change-tracking section above may have left it set.
                skipCheck = false;
                var upgradeXML = "";
                for (var i = 0; i < 5; i++)
                {
                    WCFClientChannel<IReplicationUtilities> client = null;
                    try
                    {
                        client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
                        WCFConnectionCache.Invoke<IReplicationUtilities>(service => service.VersionCheck(servers.MasterServer.PrmDatabase, out upgradeXML), client);
                        break;
                    }
                    catch (Exception exception)
                    {
                        skipCheck = ReplicationExceptionUtil.IsDisposeAndCloseConection(exception);
                        if (!ReplicationExceptionUtil.HandleRetry(exception, i)) throw;
                    }
                    finally
                    {
                        client = DisposeConnection(client, ref skipCheck);
                    }
                }
            }
        }

        protected void ValidateCacheMachineConfiguration(PRMServerPairContext servers, log4net.ILog logger)
        {
            string cacheMachineConfig = string.Empty;
            for (var i = 0; i < 5; i++)
            {
                try
                {
                    using (var util = new ReplicationUtilities())
                    {
                        // Reads this machine's configuration from the cache database by machine
                        // name and cache machine uid; the resulting string is what the master
                        // validates below.
                        cacheMachineConfig = util.LoadCacheMachineConfiguration(servers.CacheServer.PrmDatabase, Environment.MachineName,
                            GetCacheMachineUid(servers));
                    }

                    break;
                }
                catch (Exception exception)
                {
                    if (!ReplicationExceptionUtil.HandleRetry(exception, i)) throw;
                }
            }

            string errorMsg = string.Empty;
            var validated = false;
            bool skipValidate = false;
            for (var i = 0; i < 5; i++)
            {
                WCFClientChannel<IReplicationUtilities> client = null;
                try
                {
                    client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
                    // The master returns the verdict, and errorMsg carries its explanation through
                    // the out parameter.
                    validated = WCFConnectionCache.Invoke<IReplicationUtilities, bool>(service => service.ValidateCacheMachineConfig(
                        servers.MasterServer.PrmDatabase, Environment.MachineName, cacheMachineConfig, out errorMsg), client);
                    break;
                }
                catch (Exception exception)
                {
                    skipValidate = ReplicationExceptionUtil.IsDisposeAndCloseConection(exception);
                    if (!ReplicationExceptionUtil.HandleRetry(exception, i)) throw;
                }
                finally
                {
                    client = DisposeConnection(client, ref skipValidate);
                }
            }

            // validated stays false when every attempt failed without a rethrow, so exhausted
            // retries also end in this exception, then with an empty message.
            if (!validated)
            {
                Util.Logging.LogError(logger, "Replication Scheduler task failed to start because replication configuration errors: " + errorMsg);
                throw new ReplicationConfigurationException(errorMsg);
            }
        }

        /// <summary>
        /// Makes a single attempt with no retry, and any failure is rethrown after the dispose flag
        /// is set. Out parameters cannot be captured in a lambda, so the results go through locals
        /// and are copied out only after the call succeeds.
        /// </summary>
        protected void GetProcessStartUpInfoFromMasterServer(PRMServerPairContext servers, out DateTime processStartupDateTime,
            out Dictionary<string, long> processStartupSyncVersions)
        {
            var startupDateTime = DateTime.UtcNow;
            Dictionary<string, long> startupSyncVersions = null;
            bool skip = false;
            WCFClientChannel<IReplicationUtilities> client = null;
            try
            {
                client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
                WCFConnectionCache.Invoke<IReplicationUtilities>(service =>
                {
                    service.GetProcessStartUpInfo(servers.MasterServer.PrmDatabase, Environment.MachineName, true,
                        out startupDateTime, out startupSyncVersions);
                }, client);
            }
            catch (Exception exception)
            {
                skip = ReplicationExceptionUtil.IsDisposeAndCloseConection(exception);
                throw;
            }
            finally
            {
                client = DisposeConnection(client, ref skip);
            }

            processStartupDateTime = startupDateTime;
            processStartupSyncVersions = startupSyncVersions;
        }

        /// <summary>
        /// Reads the setting by a direct call on this instance, with the master database and the
        /// cache server name. The out value is assigned only when that call returns normally;
        /// otherwise the exception is rethrown after the dispose flag is set.
        /// </summary>
        protected void GetCreateConflictMessageSettingFromMasterServer(PRMServerPairContext servers,
            out bool skipCreateConflictMessage)
        {
            var skipCreate = false;
            var skip = false;
            WCFClientChannel<IReplicationUtilities> client = null;
            try
            {
                GetCreateConflictMessageSetting(servers.MasterServer.PrmDatabase, servers.CacheServer.Server, out skipCreate);
            }
            catch (Exception exception)
            {
                skip = ReplicationExceptionUtil.IsDisposeAndCloseConection(exception);
                throw;
            }
            finally
            {
                client = DisposeConnection(client, ref skip);
            }

            skipCreateConflictMessage = skipCreate;
        }

        /// <summary>
        /// Returns "&lt;tables/&gt;" when patientXML is empty, when no table qualifies, or when the
        /// SQL yields no string. Otherwise it returns the script's XML of patient uids to delete.
        /// </summary>
        protected string LoadPatientsToPurge(IDBContext dbContext, Guid cacheMachineUid, string patientXML)
        {
            var xmlOutput = string.Empty;
            if (!string.IsNullOrEmpty(patientXML))
            {
                var configXML = ReplicationRuleConfig.GetConfigXmlWithEntityMapValidation();
                // A table qualifies when it is filtered on PatientUid and is not
                // ReplicationConflictMessage. It must also not be marked NeverReplicate true, and
                // its TransferDirection must be neither Download nor None. Tables are ordered by
                // Sequence, with a missing or non-numeric value counting as 0.
                var tables = from s in configXML.SelectNodes("tables/table[Patient/@filterColumn=\"PatientUid\"]").OfType<XmlElement>()
                             where !s.GetAttribute("name").Equals("ReplicationConflictMessage")
                             //filter out any NeverReplicate tables
                             let noRepl = s.GetAttribute("NeverReplicate")
                             where !(bool.TryParse(noRepl, out bool neverReplicate) && neverReplicate)
                             let transferDirection = s.GetAttribute("TransferDirection")
                             where transferDirection != "Download" && transferDirection != "None"
                             orderby (int.TryParse(s.GetAttribute("Sequence"), out int sequence) ? sequence : 0)
                             select s;

                // The query is lazy: Count runs it once and the Select below runs it again.
                if (tables != null && tables.Count() > 0)
                {
                    // Builds the list the script reads by name. For example, tables A and B give a
                    // tables root holding <table name="A" /> and <table name="B" /> on separate
                    // lines.
                    var tableToSearchXML = string.Format("<{0}>{1}\r\n</{0}>", "tables",
                        tables.Select(s => string.Format("\r\n\t<table name=\"{0}\" />", s.GetAttribute("name")))
                            .Aggregate((current, next) => current + next));

                    var sb = new StringBuilder();
                    // {0} becomes the parameter name @CacheMachineUid and {3} the $DBSQL$ marker.
                    // The script loads the patient rows from @PatientToSearch and takes each
                    // PurgeDate from RelCacheMachinePatient. It then drops rows whose date is in
                    // the future or null, and returns the distinct PersonUid values found in
                    // ViewFindPatient as <table uid="..."/> elements under a tables root.
                    sb.AppendFormat(@"
SET NOCOUNT ON;
DECLARE @ret TABLE
(
	idToDelete [UNIQUEIDENTIFIER]
)

DECLARE @ReplicateEverything [BIT],
	@Inactive [BIT],
	@IsGlobalReplicationDone [BIT]

SELECT @ReplicateEverything = 0,
	@Inactive = 0,
	@IsGlobalReplicationDone = 0

-- Bail if we're to replicate everything
IF EXISTS (
	SELECT TOP 1 *
	FROM [ViewListCacheMachine]
	WHERE [CacheMachineUid] = {0}
		AND [ReplicateEverything] = @ReplicateEverything
		AND [Inactive] = @Inactive
          )

BEGIN
	DECLARE @IsDone BIT = 0
	DECLARE @cacheDb VARCHAR(255)
	DECLARE @SQL NVARCHAR(MAX) = ''

	SELECT @cacheDb = ServerConfigXML.value('(//CacheServer/@serverDBName)[1]', 'VARCHAR(255)') FROM ReplicationStatus WHERE ReplicationStatusUid = @CacheMachineUid

	SET @SQL = 'SELECT TOP 1 @IsDone = BoolValue FROM ReplicationSettings where Name = ''Replication.GlobalReplicationComplete''
		AND GuidValue = {0}
		AND BoolValue = 1'

	EXECUTE sp_executesql @SQL, N'@CacheMachineUid UNIQUEIDENTIFIER, @IsDone BIT OUTPUT', @CacheMachineUid = @CacheMachineUid, @IsDone = @IsDone OUTPUT

	EXEC @IsGlobalReplicationDone = [Replication_IsGlobalReplicationDone] 0, 0
END

-- initial replication is complete
BEGIN
	-- Get practice setting value for appoint window
	DECLARE @initialCompleteDateTime [datetime],
		@LastPurgeDate [datetime],
		@psHours AS [INT] = [dbo].[Replication_GetPurgeObjectInterval]({0}),
		@EndDateTime [DATETIME],
		@ProcessDateTime [DATETIME],
		@addAction [smallint],
		@normalAction [smallint],
		@purgeAction [smallint],
		@TableToSearchXML [XML],
		@PatientToSearchXML [XML],
		@setting [varchar](256) = 'Replication.GlobalReplicationComplete',
		@IsCompleted [BIT],
		@IsApproved [BIT]

	SELECT @ProcessDateTime = GETUTCDATE(),
		@normalAction = 0,
		@addAction = 1,
		@purgeAction = 2,
		@IsCompleted = 0,
		@IsApproved = 0,
		@TableToSearchXML = CONVERT(XML, @TableToSearch),
		@PatientToSearchXML = CONVERT(XML, @PatientToSearch)

	BEGIN TRY
		CREATE TABLE #PatientToPurge
		(
			[CacheMachineUid] [uniqueidentifier],
			[PersonUid] [uniqueidentifier],
			[Action] [smallint],
			[CurrentAction] [smallint],
			[PurgeDate] [datetime]
		)

		CREATE NONCLUSTERED INDEX [IDX_#PatientToPurge_CacheMachineUid_PersonUid] ON #PatientToPurge
		(
			[CacheMachineUid] ASC,
			[PersonUid] ASC
		)

		DECLARE @FilterToSearch_TBL TABLE
		(
			[TableName] [varchar](256)
		)

		SELECT @initialCompleteDateTime = COALESCE([DateTimeValue], [LastModifiedDate])
		FROM [ReplicationSettings]
		WHERE [GuidValue] = {0}
			AND [Name] = @setting

		UPDATE [ReplicationFilter]
			SET [PurgeDate] = COALESCE(@initialCompleteDateTime, [LastSyncDate], [LastModifiedDate]),
			[LastPurgeSyncReceivedAnchor] = [LastSyncReceivedAnchor]
		WHERE [CacheMachineUid] = {0}
			AND [TableName] = @TableName
			AND [PurgeDate] IS NULL

		SELECT @LastPurgeDate = [PurgeDate] 
		FROM [ReplicationFilter]
		WHERE [CacheMachineUid] = {0}
			AND [TableName] = @TableName

		SET @EndDateTime = DATEADD(hh, -@psHours, @LastPurgeDate)

		INSERT  @FilterToSearch_TBL
		SELECT	x.n.value ('@name', '[varchar](256)') AS TableName
		FROM @TableToSearchXML.nodes('tables/table') AS x(n)

		INSERT #PatientToPurge
		SELECT x.n.value ('@CacheMachineUid', '[uniqueidentifier]') AS [CacheMachineUid],
			x.n.value ('@PatientUid', '[uniqueidentifier]') AS [PersonUid],
			x.n.value ('@Action', '[smallint]') AS [Action],
			x.n.value ('@CurrentAction', '[smallint]') AS [CurrentAction],
			x.n.value ('@PurgeDate', '[datetime]') AS [PurgeDate]
		FROM @PatientToSearchXML.nodes('tables/table') AS x(n)

		UPDATE pp
		SET PurgeDate = rel.PurgeDate
		FROM #PatientToPurge pp
		JOIN RelCacheMachinePatient rel ON pp.CacheMachineUid = rel.CacheMachineUid AND pp.PersonUid = rel.PatientUid

		DELETE #PatientToPurge
		WHERE [PurgeDate] > (@ProcessDateTime)
		OR [PurgeDate] IS NULL

{3}		INSERT @ret
		SELECT DISTINCT t1.[PersonUid] AS [idToDelete]
		FROM #PatientToPurge AS t
			INNER JOIN [ViewFindPatient] AS t1 ON t.[PersonUid] = t1.[PersonUid]
	END TRY
	BEGIN CATCH
	END CATCH

	DROP TABLE #PatientToPurge
END

SELECT CAST ((
	SELECT idToDelete AS '@uid'
	FROM @ret
	FOR XML PATH('table'), ROOT('tables')
	) AS VARCHAR (MAX)) AS [PatientToPurge]
", "@CacheMachineUid", "@TableToSearch", "@PatientToSearch", "$DBSQL$");

                    var sb1 = new StringBuilder();

                    // Replaces the marker with the builder's text, which is empty here, so nothing
                    // is inserted before the INSERT into @ret.
                    sb.Replace("$DBSQL$", sb1.ToString());

                    using (var context = dbContext.GetObjectContext(GetType().ToString(), true))
                    {
                        var cmd = new DbObjectContextCommand(sb.ToString());
                        // Allows the batch a long run, since it joins the patient list against
                        // several tables.
                        cmd.Timeout = 1800;
                        cmd.AddParameter("@CacheMachineUid", cacheMachineUid);
                        // Ties the ReplicationFilter rows that the script initialises and reads to
                        // the Person table.
                        cmd.AddParameter("@TableName", "Person");
                        cmd.AddParameter("@TableToSearch", tableToSearchXML);
                        cmd.AddParameter("@PatientToSearch", patientXML);

                        // The as-cast gives null when the scalar is null or not a string, and the
                        // check below turns that into "<tables/>".
                        xmlOutput = context.ExecuteScalar(cmd) as string;
                    }
                }
            }

            if (string.IsNullOrEmpty(xmlOutput))
            {
                xmlOutput = "<tables/>";
            }

            return xmlOutput;
        }
        
        /// <summary>
        /// Returns the first dot-separated label of a host name, and resolves an IP literal through
        /// DNS first. For example, "host1.domain" gives "host1", "localhost" stays "localhost", and
        /// an IP address gives the short form of the host name DNS reports for it.
        /// </summary>
        private static string getRootServerName(string serverName)
        {
            IPAddress ip;
            string rootServerName = string.Empty;
            if (IPAddress.TryParse(serverName, out ip))
            {
                // Dns.GetHostEntry throws a SocketException when the lookup fails, and this method
                // does not catch it.
                IPHostEntry serverEntries = Dns.GetHostEntry(serverName);
                if (serverEntries != null)
                {
                    rootServerName = serverEntries.HostName;
                    if (rootServerName.Contains("."))
                    {
                        // Ordinal search, so only the first literal dot counts.
                        rootServerName = rootServerName.Substring(0, rootServerName.IndexOf(".", StringComparison.Ordinal));
                    }
                }
            }
            else
            {
                if (serverName.Contains("."))
                {
                    rootServerName = serverName.Substring(0, serverName.IndexOf(".", StringComparison.Ordinal));
                }
                else
                {
                    rootServerName = serverName;
                }
            }

            return rootServerName;
        }
    }

    #endregion //Replicaton Utilities class
}
