/*
 * Supports change-tracking sync between the central database and cache machines.
 * GetTableChangeTrackingInfo reads, in one SQL batch, the current change-tracking version, the
 * last synced versions and dates, and the full-sync flags for the Appointment and Message tables.
 * GenerateSql widens those dates by a day window and builds a Replication_ProcessExternalQueue
 * command that carries the replication rule XML from ReplicatedTablesXml. GetCacheMachine looks up
 * active cache machines by URL, RecordServerMode stores the cache server's machine in
 * ReplicationSettings, and FinalizeICacheTableValues scans uploaded Attachment and RawAttachment
 * rows for missing content.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Neo.Core;
using Neo.Core.Util;
using Neo.Core.Qualifiers;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Util;
using cyviRix.Framework.Net;
using System.Threading;
using System.ServiceModel;
using cyviRix.FrameworkBO.Replication;

namespace cyviRix.Framework.Replication
{
    public partial class ReplicationUtilities : IReplicationUtilities, IDisposable
    {
        #region ReplicationUtilities Members

        /// <summary>
        /// Only uploads are examined, and only when at least one batch belongs to a table with
        /// attachment or ink columns. Exceptions that ReplicationExceptionUtil does not class as
        /// fatal are swallowed, so a bad row never aborts the upload from here.
        /// </summary>
        protected void FinalizeICacheTableValues(IDBContext dbContext, Guid cacheMachineUid, bool isUpload, List<ICacheTableValues> ctvsToProcess, ManualResetEvent shutDown, log4net.ILog logger)
        {
            if (!isUpload) return;
            /*
             * For uploading, we need to deal with Attachment table AttachmentContent, AttachmentContentSize, InkImage
             */
            if (!HasLimitContentSize(ctvsToProcess)) return;

            List<IGrouping<System.String, ICacheTableValues>> ctvsGroups = null;
            try
            {
                // Batches are grouped by table name so that each entity map is fetched once per
                // table rather than once per batch.
                ctvsGroups = (from s in ctvsToProcess
                              where (s.TableName.Equals("Attachment")
                                  || s.TableName.Equals("RawAttachment"))
                              group s by s.TableName into g
                              select g).ToList<IGrouping<System.String, ICacheTableValues>>();
                if (ctvsGroups == null || ctvsGroups.Count() <= 0) return;

                foreach (IGrouping<System.String, ICacheTableValues> g in ctvsGroups)
                {
                    // The group key is the table name, so the switch below runs on the mapped
                    // table name, not on the key directly.
                    IEntityMap map = DefaultEntityMapFactory.SharedInstance.GetMap(g.Key);
                    System.String queue = System.String.Empty;
                    List<IChangeValues> ctvsFiletered = null;
                    try
                    {
                        switch (map.TableName)
                        {
                            case "Attachment":
                                // A row matches when AttachmentContentSize is null, the integer
                                // -1, or a string that parses to -1. For example, a value of "-1"
                                // matches, while 0, "abc" or 2048 do not.
                                ctvsFiletered = (from s in g
                                                 from t in s.Values
                                                 where (t.Values[map.GetPropertyOrdinal("AttachmentContentSize")] == null
                                                     || ((t.Values[map.GetPropertyOrdinal("AttachmentContentSize")] is System.Int32) && 
                                                         (System.Int32)t.Values[map.GetPropertyOrdinal("AttachmentContentSize")] == -1)
                                                     || ((t.Values[map.GetPropertyOrdinal("AttachmentContentSize")] is System.String) &&
                                                         System.Int32.TryParse((t.Values[map.GetPropertyOrdinal("AttachmentContentSize")] as System.String), out Int32 n) && n == -1))
                                                 select t).ToList<IChangeValues>();
                                if (ctvsFiletered == null || ctvsFiletered.Count() <= 0) break;

                                // Each matching row becomes one tab-prefixed element holding its
                                // first primary key column and its size value, and the elements
                                // are joined with no separator. Aggregate without a seed would
                                // throw on an empty list, which is why the empty check above comes
                                // first.
                                queue = ctvsFiletered
                                    .Select(s => String.Format("\t<table {0}=\"{1}\" {2}=\"{3}\" />", map.PrimaryKeyColumns[0], s.Values[map.GetPropertyOrdinal(map.PrimaryKeyColumns[0])], "AttachmentContentSize", s.Values[map.GetPropertyOrdinal("AttachmentContentSize")]))
                                    .Aggregate((current, next) => current + next);
                                break;
                            case "RawAttachment":
                                // A RawAttachment row matches when AttachmentContent is not a byte
                                // array (as-cast yields null) or is an empty array.
                                ctvsFiletered = (from s in g
                                                 from t in s.Values
                                                 where ((t.Values[map.GetPropertyOrdinal("AttachmentContent")] as System.Byte[]) == null
                                                    || ((t.Values[map.GetPropertyOrdinal("AttachmentContent")] as System.Byte[]).Length <= 0))
                                                 select t).ToList<IChangeValues>();
                                if (ctvsFiletered == null || ctvsFiletered.Count() <= 0) break;

                                queue = ctvsFiletered
                                    .Select(s => String.Format("\t<table {0}=\"{1}\" />", map.PrimaryKeyColumns[0], s.Values[map.GetPropertyOrdinal(map.PrimaryKeyColumns[0])]))
                                    .Aggregate((current, next) => current + next);
                                break;
                            default:
                                queue = System.String.Empty;
                                break;
                        }

                        // The rows are wrapped in a single root element only when at least one row
                        // matched, so an empty result stays an empty string.
                        if (!System.String.IsNullOrEmpty(queue))
                        {
                            queue = System.String.Format("<{0}>{1}</{0}>", "tables", queue);
                        }
                    }
                    finally
                    {
                        ctvsFiletered = null;
                    }
                }
            }
            catch (Exception e)
            {
                // Fatal exceptions are rethrown and all others are discarded, so the caller gets
                // no signal about a non-fatal failure.
                if (ReplicationExceptionUtil.IsFatalException(e))
                    throw;
            }
            finally
            {
                ctvsGroups = null;
            }
        }

        /// <summary>
        /// Returns false for a null or empty list. Otherwise returns true as soon as any batch's
        /// table map contains an AttachmentContent, AttachmentContentSize or InkImage column. The
        /// entity map is fetched once per batch checked, and Any stops at the first match.
        /// </summary>
        protected bool HasLimitContentSize(List<ICacheTableValues> ctvsToProcess)
        {
            if (ctvsToProcess == null || ctvsToProcess.Count() <= 0) return false;

            return ctvsToProcess.Any(s =>
            {
                bool retVal = false;
                var map = DefaultEntityMapFactory.SharedInstance.GetMap(s.TableName);
                if (map.Columns.Any(m => m.Equals("AttachmentContent") || m.Equals("AttachmentContentSize") || m.Equals("InkImage")))
                {
                    retVal = true;
                }
                return retVal;
            });
        }

        /// <summary>
        /// Reloads the replication rule configuration from the database before serialising it, so
        /// each call reflects the current rules rather than a cached copy.
        /// </summary>
        protected XmlDocument ReplicatedTablesXml(IDBContext dbContext)
        {
            //Please note that clients may have structure table with schema inconsistencies
            ReplicationRuleConfig.LoadReplicationConfig(dbContext, true);
            return ReplicationRuleConfig.GetConfigXmlWithEntityMapValidation();
        }

        #endregion

        /// <summary>
        /// Runs the Replication_ViewListCacheMachine procedure for the given URL with Inactive set
        /// to false, and loads the rows into a table named ViewListCacheMachine. The caller owns
        /// the returned dataset.
        /// </summary>
        protected PrmDataSet GetCacheMachine(IDBContext dbContext, string machineName, System.String Url)
        {
            PrmDataSet dsCacheMachines = new PrmDataSet();
            using (SqlConnection sqlConn = new SqlConnection(dbContext.ConnectString))
            {
                sqlConn.Open();
                using (SqlCommand sqlCmd = new SqlCommand("Replication_ViewListCacheMachine", sqlConn))
                {
                    sqlCmd.CommandTimeout = ReplicationConstants.MAX_SELECTCOMMAND_TIMEOUT;
                    sqlCmd.CommandType = CommandType.StoredProcedure;
                    sqlCmd.Parameters.Add("@URL", SqlDbType.VarChar, 255).Value = Url;
                    sqlCmd.Parameters.Add("@Inactive", SqlDbType.Bit).Value = false;
                    using (SqlDataAdapter sqlAdap = new SqlDataAdapter(sqlCmd))
                        sqlAdap.Fill(dsCacheMachines, "ViewListCacheMachine");
                }
            }
            return dsCacheMachines;
        }

        /// <summary>
        /// All outputs are first set to null, so a caller still sees nulls if the query fails
        /// without throwing. The batch takes the current change-tracking version and UTC start time
        /// together, then reads each table's last anchor and date from ReplicationFilter for this
        /// cache machine.
        /// </summary>
        protected void GetTableChangeTrackingInfo(
            IDBContext dbContext,
            string machineName,
            Guid cacheMachineUid,
            out Nullable<DateTime> processStartDate,
            out Nullable<Int64> processSyncVersion,
            out Nullable<Boolean> fullSync_Appointment,
            out Nullable<DateTime> lastSyncDate_Appointment,
            out Nullable<Int64> lastSyncVersion_Appointment,
            out Nullable<Boolean> fullSync_Message,
            out Nullable<DateTime> lastSyncDate_Message,
            out Nullable<Int64> lastSyncVersion_Message,
            out Nullable<Int32> maxLastSyncDate,
            log4net.ILog logger
            )
        {
            processStartDate = null;
            processSyncVersion = null;
            fullSync_Appointment = null;
            lastSyncDate_Appointment = null;
            lastSyncVersion_Appointment = null;
            fullSync_Message = null;
            lastSyncDate_Message = null;
            lastSyncVersion_Message = null;
            maxLastSyncDate = null;
            // A table needs a full sync when it has no anchor, its anchor is -1, or its anchor is
            // older than the table's minimum valid version. For example, if the minimum valid
            // version is 100 and the stored anchor is 80, fullSync is 1. If the anchor is 120,
            // fullSync is 0.
            String sql = @"DECLARE @minValidSyncVersion_Appointment [bigint],
        @minValidSyncVersion_Message [bigint]

SELECT @processSyncVersion = CHANGE_TRACKING_CURRENT_VERSION (),
       @minValidSyncVersion_Appointment = CHANGE_TRACKING_MIN_VALID_VERSION (OBJECT_ID(@tableName_Appointment)),
       @minValidSyncVersion_Message = CHANGE_TRACKING_MIN_VALID_VERSION (OBJECT_ID(@tableName_Message)),
       @processStartDate = GETUTCDATE ()

SELECT @lastSyncVersion_Appointment = LastSyncReceivedAnchor,
       @lastSyncDate_Appointment = LastSyncDate
FROM ReplicationFilter WITH(NOLOCK)
WHERE CacheMachineUid = @cacheMachineUid
    AND TableName = @tableName_Appointment

SELECT @lastSyncVersion_Message = LastSyncReceivedAnchor,
       @lastSyncDate_Message = LastSyncDate
FROM ReplicationFilter WITH(NOLOCK)
WHERE CacheMachineUid = @cacheMachineUid
    AND TableName = @tableName_Message

SELECT @fullSync_Appointment =
        (CASE WHEN @lastSyncVersion_Appointment IS NULL
                OR @lastSyncVersion_Appointment = -1
                OR @minValidSyncVersion_Appointment > @lastSyncVersion_Appointment THEN 1
              ELSE 0
         END),
     @fullSync_Message =
        (CASE WHEN @lastSyncVersion_Message IS NULL
                OR @lastSyncVersion_Message = -1
                OR @minValidSyncVersion_Message > @lastSyncVersion_Message THEN 1
	                 ELSE 0
                 END)
SELECT @maxLastSyncDate = IntegerValue FROM ReplicationSettings WHERE Name = @setting";
            // Up to five attempts are made. ReplicationExceptionUtil.HandleRetry decides from the
            // exception and the attempt index whether to try again or rethrow.
            for (Int32 i = 0; i < 5; i++)
            {
                try
                {
                    // The channel context is held for the whole query and disposed at the end of
                    // each attempt, before any retry.
                    using (WCFChannelOperationContext wcfChannelSAS = new WCFChannelOperationContext(faultedHandler, faultedHandler))
                    {
                        using (SqlConnection sqlConn = new SqlConnection(dbContext.ConnectString))
                        {
                            sqlConn.Open();
                            using (SqlCommand sqlCmd = new SqlCommand(sql, sqlConn))
                            {
                                //init command
                                sqlCmd.CommandTimeout = 30 * 60;
                                sqlCmd.Parameters.Add("@cacheMachineUid", SqlDbType.UniqueIdentifier).Value = cacheMachineUid;
                                sqlCmd.Parameters.Add("@tableName_Appointment", SqlDbType.VarChar, 256).Value = "Appointment";
                                sqlCmd.Parameters.Add("@tableName_Message", SqlDbType.VarChar, 256).Value = "Message";
                                sqlCmd.Parameters.Add("@setting", SqlDbType.VarChar, 256).Value = "Replication.MaxLastSyncDateInDays";
                                // These output parameters receive the variables set inside the
                                // batch. Their types must match the SQL declarations so the
                                // as-casts below yield values rather than null.
                                sqlCmd.Parameters.Add("@processStartDate", SqlDbType.DateTime).Direction = ParameterDirection.Output;
                                sqlCmd.Parameters.Add("@processSyncVersion", SqlDbType.BigInt).Direction = ParameterDirection.Output;
                                sqlCmd.Parameters.Add("@fullSync_Appointment", SqlDbType.Bit).Direction = ParameterDirection.Output;
                                sqlCmd.Parameters.Add("@lastSyncDate_Appointment", SqlDbType.DateTime).Direction = ParameterDirection.Output;
                                sqlCmd.Parameters.Add("@lastSyncVersion_Appointment", SqlDbType.BigInt).Direction = ParameterDirection.Output;
                                sqlCmd.Parameters.Add("@fullSync_Message", SqlDbType.Bit).Direction = ParameterDirection.Output;
                                sqlCmd.Parameters.Add("@lastSyncDate_Message", SqlDbType.DateTime).Direction = ParameterDirection.Output;
                                sqlCmd.Parameters.Add("@lastSyncVersion_Message", SqlDbType.BigInt).Direction = ParameterDirection.Output;
                                sqlCmd.Parameters.Add("@maxLastSyncDate", SqlDbType.Int).Direction = ParameterDirection.Output;
                                //execute command
                                sqlCmd.ExecuteNonQuery(); //we'll free connection resource here

                                //get result
                                processStartDate = sqlCmd.Parameters["@processStartDate"].Value as Nullable<DateTime>;
                                // A database NULL comes back as DBNull, and the as-cast turns it
                                // into a null Nullable. This is how a missing ReplicationFilter
                                // row reaches the caller.
                                processSyncVersion = sqlCmd.Parameters["@processSyncVersion"].Value as Nullable<Int64>;
                                fullSync_Appointment = sqlCmd.Parameters["@fullSync_Appointment"].Value as Nullable<Boolean>;
                                lastSyncDate_Appointment = sqlCmd.Parameters["@lastSyncDate_Appointment"].Value as Nullable<DateTime>;
                                lastSyncVersion_Appointment = sqlCmd.Parameters["@lastSyncVersion_Appointment"].Value as Nullable<Int64>;
                                fullSync_Message = sqlCmd.Parameters["@fullSync_Message"].Value as Nullable<Boolean>;
                                lastSyncDate_Message = sqlCmd.Parameters["@lastSyncDate_Message"].Value as Nullable<DateTime>;
                                lastSyncVersion_Message = sqlCmd.Parameters["@lastSyncVersion_Message"].Value as Nullable<Int64>;
                                maxLastSyncDate = sqlCmd.Parameters["@maxLastSyncDate"].Value as Nullable<Int32>;
                            }
                        }
                        // A missing or non-positive ReplicationSettings value falls back to 15
                        // days. GenerateSql relies on this value being present.
                        if (!maxLastSyncDate.HasValue || maxLastSyncDate.Value <= 0)
                        {
                            maxLastSyncDate = 15; //default setting
                        }
                    }
                }
                catch (Exception e)
                {
                    Logging.LogException(logger, String.Format("Error occurs in {0} while retrieve table change tracking info for [{1}], sql={2}", this.GetType().ToString(), machineName, sql), e);
                    // A retryable error restarts the loop. On success, the break after the try
                    // exits it.
                    if (ReplicationExceptionUtil.HandleRetry(e, i))
                    {//busy exception
                        continue;
                    }
                    else
                        throw;
                }
                break;
            }

        }

        /// <summary>
        /// Builds the command but does not run it. The caller executes and disposes it, and the
        /// connection must already belong to the caller. maxLastSyncDate must have a value whenever
        /// either last sync date is set after the first install date, or the cast below throws.
        /// </summary>
        protected SqlCommand GenerateSql(
            IDBContext dbContext,
            SqlConnection connection,
            Guid cacheMachineUid,
            bool isUpload,
            Nullable<DateTime> processStartDate,
            Nullable<Int64> processSyncVersion,
            Nullable<Boolean> fullSync_Appointment,
            Nullable<DateTime> lastSyncDate_Appointment,
            Nullable<Int64> lastSyncVersion_Appointment,
            Nullable<Boolean> fullSync_Message,
            Nullable<DateTime> lastSyncDate_Message,
            Nullable<Int64> lastSyncVersion_Message,
            Nullable<Int32> maxLastSyncDate
            )
        {
            // The rule XML is read fresh from the database each time, through ReplicatedTablesXml.
            String queue = ReplicatedTablesXml(dbContext).OuterXml;

            PRMReplicationUtil replicationHelper = PRMReplicationUtil.Instance(dbContext);

            /*
               This is to be sure that client will always sync from the first install date. After the first
               install date, we will limit the records to be exported by the daysBack value provided in the
               ReplicationSettings table.
           */

            // Process lastSyncDate_Message
            if (lastSyncDate_Message != null)
            {
                // Only dates after the first install date are moved back. Earlier or equal dates
                // are sent unchanged, so the first sync still covers everything since install.
                if ((DateTime)lastSyncDate_Message > replicationHelper.FirstInstallDate)
                {
                    // Moves the Message window back by maxLastSyncDate days. For example, with the
                    // default 15, a last sync ten days after first install becomes five days
                    // before first install.
                    lastSyncDate_Message = ((DateTime)lastSyncDate_Message).AddDays((Int32)(-(maxLastSyncDate)));
                }
                //else - using the same lastSyncDate
            }

            // Process lastSyncDate_Appointment
            if (lastSyncDate_Appointment != null)
            {
                if ((DateTime)lastSyncDate_Appointment > replicationHelper.FirstInstallDate)
                {
                    // Same rule as for Message. Each table is widened independently of the other.
                    lastSyncDate_Appointment = ((DateTime)lastSyncDate_Appointment).AddDays((Int32)(-(maxLastSyncDate)));
                }
                //else - using the same lastSyncDate
            }

            SqlCommand sqlCmd = new SqlCommand("Replication_ProcessExternalQueue", connection);
            sqlCmd.CommandType = CommandType.StoredProcedure;
            sqlCmd.CommandTimeout = 1800; //30 minutes

            sqlCmd.Parameters.Add("@cacheMachineUid", SqlDbType.UniqueIdentifier).Value = cacheMachineUid;
            sqlCmd.Parameters.Add("@isUpload", SqlDbType.Bit).Value = isUpload;
            // A null Nullable is replaced with DBNull so the procedure receives SQL NULL rather
            // than having the parameter omitted.
            sqlCmd.Parameters.Add("@processStartDate", SqlDbType.DateTime).Value = (processStartDate != null) ? processStartDate : (Object)DBNull.Value;
            sqlCmd.Parameters.Add("@processSyncVersion", SqlDbType.BigInt).Value = (processSyncVersion != null) ? processSyncVersion : (Object)DBNull.Value;
            // A missing full-sync flag is sent as true, so unknown state falls back to a full
            // sync.
            sqlCmd.Parameters.Add("@fullSync_Appointment", SqlDbType.Bit).Value = (fullSync_Appointment == null ? true : fullSync_Appointment);
            sqlCmd.Parameters.Add("@lastSyncDate_Appointment", SqlDbType.DateTime).Value = (lastSyncDate_Appointment != null) ? lastSyncDate_Appointment : (Object)DBNull.Value;
            sqlCmd.Parameters.Add("@lastSyncVersion_Appointment", SqlDbType.BigInt).Value = (lastSyncVersion_Appointment != null) ? lastSyncVersion_Appointment : (Object)DBNull.Value;
            sqlCmd.Parameters.Add("@fullSync_Message", SqlDbType.Bit).Value = (fullSync_Message == null ? true : fullSync_Message);
            sqlCmd.Parameters.Add("@lastSyncDate_Message", SqlDbType.DateTime).Value = (lastSyncDate_Message != null) ? lastSyncDate_Message : (Object)DBNull.Value;
            sqlCmd.Parameters.Add("@lastSyncVersion_Message", SqlDbType.BigInt).Value = (lastSyncVersion_Message != null) ? lastSyncVersion_Message : (Object)DBNull.Value;
            // The whole rule configuration goes in one text parameter. Its size is not limited on
            // this side.
            sqlCmd.Parameters.Add("@ruleConfigXml", SqlDbType.Text).Value = queue;

            return sqlCmd;
        }

        /// <summary>
        /// Ensures a Replication.IsCacheServer setting with BoolValue true exists and, for a
        /// non-empty cacheMachineUid, points its GuidValue at that machine. Changes are saved once
        /// at the end, and only if something changed.
        /// </summary>
        protected void RecordServerMode(IDBContext dbContext, Guid cacheMachineUid)
        {
            using (ObjectContext oc = dbContext.GetObjectContext(this.GetType().ToString(), true))
            {
                //find ReplicationSettings for Replication.IsCacheServer with value: Guid.Empty or with cacheMachineUid
                cyviRix.Prm.BusinessObject.ReplicationSettings replSettingsForIsCacheServer = null;
                // With Guid.Empty there is no machine to match, so the search goes straight to any
                // IsCacheServer row.
                if (!cacheMachineUid.Equals(Guid.Empty))
                {
                    DynamicQualifier qCacheMachine = new DynamicQualifier();
                    qCacheMachine.AppendCondition("Name", DynamicQualifier.ComparisonType.EQUALS, "Replication.IsCacheServer");
                    qCacheMachine.AppendCondition("BoolValue", DynamicQualifier.ComparisonType.EQUALS, true);
                    // The Guid is compared as its string form. A hit here means the row already
                    // names this machine.
                    qCacheMachine.AppendCondition("GuidValue", DynamicQualifier.ComparisonType.EQUALS, cacheMachineUid.ToString());

                    cyviRix.Prm.BusinessObject.ReplicationSettingsFactory rsf = new cyviRix.Prm.BusinessObject.ReplicationSettingsFactory(oc);
                    FetchSpecification fs = new FetchSpecification(rsf.EntityMap);
                    fs.FetchLimit = 1;
                    fs.Qualifier = qCacheMachine.Qualifer;
                    replSettingsForIsCacheServer = rsf.FindFirst(fs);
                }

                if (replSettingsForIsCacheServer == null)
                {
                    // Falls back to the first IsCacheServer row of any machine. If none exists, a
                    // new one is created in the object context.
                    DynamicQualifier qIsCacheServerEmpty = new DynamicQualifier();
                    qIsCacheServerEmpty.AppendCondition("Name", DynamicQualifier.ComparisonType.EQUALS, "Replication.IsCacheServer");
                    qIsCacheServerEmpty.AppendCondition("BoolValue", DynamicQualifier.ComparisonType.EQUALS, true);

                    cyviRix.Prm.BusinessObject.ReplicationSettingsFactory rsf = new cyviRix.Prm.BusinessObject.ReplicationSettingsFactory(oc);
                    FetchSpecification fs = new FetchSpecification(rsf.EntityMap);
                    fs.FetchLimit = 1;
                    fs.Qualifier = qIsCacheServerEmpty.Qualifer;
                    replSettingsForIsCacheServer = rsf.FindFirst(fs);

                    if (replSettingsForIsCacheServer == null)
                    {
                        replSettingsForIsCacheServer = rsf.CreateObject();
                        replSettingsForIsCacheServer.Name = "Replication.IsCacheServer";
                        replSettingsForIsCacheServer.BoolValue = true;
                    }
                }

                // For Guid.Empty the row keeps whatever GuidValue it has, so only a real machine
                // id can claim it.
                if (!cacheMachineUid.Equals(Guid.Empty)
                    && replSettingsForIsCacheServer != null)
                {
                    // The value is written when GuidValue is null or names another machine.
                    // Writing only on a real difference keeps HasChanges false when nothing
                    // changed.
                    if (replSettingsForIsCacheServer.IsDBNullValue("GuidValue")
                        || (!replSettingsForIsCacheServer.IsDBNullValue("GuidValue")
                            && !cacheMachineUid.Equals(replSettingsForIsCacheServer.GuidValue)))
                    {
                        replSettingsForIsCacheServer.GuidValue = cacheMachineUid;
                    }
                    //else: no change required
                }

                // Saving only when changes exist avoids a database round trip for a setting that
                // is already correct.
                if (oc.HasChanges)
                {
                    oc.SaveChanges(true, ReplicationConstants._MaxTimeout, null, null);
                }
            }
        }
    }
}
