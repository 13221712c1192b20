using System;
using System.Xml.Linq;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using log4net;
using Neo.Core;
using Neo.Database;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// Records where replication stands (Replication_SetStatus rows per cache machine: started, completed,
    /// progress, messages) and logs each status as it goes.
    /// </summary>
    public static class ReplicationStatusInfo
    {
        public static bool IsValidCacheMachineUid(PRMServerPairContext servers, Guid cacheMachineUid)
        {
            return servers != null && cacheMachineUid != Guid.Empty;
        }

        /// <summary>A status of this cache server, recorded in its own database.</summary>
        public static void SetLocalCacheServerReplicationStatus(PRMServerPairContext servers, Guid cacheMachineUid, string message, DateTime? dateToLog, ReplicationStatusType statusType, PRMReplicationUtil replicationUtil, ILog logger)
        {
            SetReplicationStatus(servers, cacheMachineUid, true, message, dateToLog, statusType, replicationUtil, logger);
        }

        /// <summary>A status recorded in the cache server's database (onCacheServer) or the master's.</summary>
        public static void SetReplicationStatus(PRMServerPairContext servers, Guid cacheMachineUid, bool onCacheServer, string message, DateTime? dateToLog, ReplicationStatusType statusType, PRMReplicationUtil replicationUtil, ILog logger)
        {
            Logging.LogMessage(logger, message);
            if (!IsValidCacheMachineUid(servers, cacheMachineUid))
            {
                return;
            }
            using (ReplicationUtilities utilities = new ReplicationUtilities())
            {
                utilities.SetStatus((onCacheServer ? servers.CacheServer : servers.MasterServer).PrmDatabase, Environment.MachineName, cacheMachineUid, servers.CacheServer.GetURI, message, dateToLog, statusType);
            }
        }

        public static void SetProcessStartStatus(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, string message, DateTime startDate, ReplicationStatusType statusType, PRMReplicationUtil replicationUtil, ILog logger)
        {
            SetReplicationStatus(servers, cacheMachineUid, true, message, startDate, statusType, replicationUtil, logger);
        }

        public static void SetProcessCompleteStatus(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, string message, DateTime completeDate, ReplicationStatusType statusType, PRMReplicationUtil replicationUtil, ILog logger)
        {
            SetReplicationStatus(servers, cacheMachineUid, true, message, completeDate, statusType, replicationUtil, logger);
        }

        /// <summary>When the cache server last logged on to the master.</summary>
        public static void SetLogonAtStatus(PRMServerPairContext servers, Guid cacheMachineUid, DateTime logonDate, PRMReplicationUtil replicationUtil, ILog logger)
        {
            SetReplicationStatus(servers, cacheMachineUid, true, "Logged on to " + servers.MasterServer.Server, logonDate, ReplicationStatusType.Info, replicationUtil, logger);
        }

        /// <summary>Records the status the other server answered with (its status XML) in the cache server's database.</summary>
        public static void SetOtherServerReplicationStatus(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, string response, ReplicationStatusType statusType, PRMReplicationUtil replicationUtil, ILog logger)
        {
            if (string.IsNullOrEmpty(response) || !IsValidCacheMachineUid(servers, cacheMachineUid))
            {
                return;
            }
            Logging.LogMessage(logger, string.Format("{0} status ({1}): {2}", isUpload ? "Upload" : "Download", statusType, response));
            using (ReplicationUtilities utilities = new ReplicationUtilities())
            {
                utilities.UpdateReplicationStatusFromXML(servers.CacheServer.PrmDatabase, Environment.MachineName, cacheMachineUid, response, statusType);
            }
        }

        /// <summary>The progress of a run on a root table: the items to do (ItemTotal) or done (RecordProcessed).</summary>
        public static void RecordProgress(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, string rootTable, ProgressRecordType recordType, long count, string message, PRMReplicationUtil replicationUtil, ILog logger)
        {
            string status = new XElement("progress", new XAttribute("table", rootTable ?? string.Empty), new XAttribute("type", recordType), new XAttribute("count", count), new XAttribute("message", message ?? string.Empty)).ToString(SaveOptions.DisableFormatting);
            SetReplicationStatus(servers, cacheMachineUid, true, status, null, isUpload ? ReplicationStatusType.UploadQueue : ReplicationStatusType.DownloadQueue, replicationUtil, logger);
        }

        /// <summary>Records on the master that this cache server's initial replication is complete, and its answer here.</summary>
        public static void UpdateInitialReplicationStatus(PRMServerPairContext servers, Guid cacheMachineUid, PRMReplicationUtil replicationUtil, ILog logger)
        {
            using (ReplicationUtilities utilities = new ReplicationUtilities())
            {
                utilities.UpdateInitialReplicationStatus(cacheMachineUid, new IContext[] { servers });
            }
        }

        /// <summary>The last status message recorded for the cache machine (its last error, when it failed).</summary>
        public static string GetConnectionStatus(IDBContext dbContext, Guid cacheMachineUid)
        {
            using (ObjectContext oc = dbContext.GetObjectContext(typeof(ReplicationStatusInfo).ToString(), true, null))
            {
                DbObjectContextCommand cmd = new DbObjectContextCommand("Replication_LoadReplicationStatusXML");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Timeout = 1800;
                cmd.AddParameter("@cacheMachineUid", cacheMachineUid);
                cmd.AddParameter("@statusType", (int)ReplicationStatusType.Info);
                return oc.ExecuteScalar(cmd) as string;
            }
        }
    }
}
