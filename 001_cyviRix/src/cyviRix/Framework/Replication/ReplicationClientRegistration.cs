/*
 * Records that this machine has finished its first global replication and registers it as an
 * active cache client, through stored procedures run on the given ObjectContext.
 * MarkGlobalReplicationDone first calls IsGlobalReplicationDone, so a machine that is already
 * marked is skipped. ActivateClient looks up this machine's Uid by Environment.MachineName and
 * registers it only if that lookup succeeds. The class keeps no fields; every call works only
 * through the context passed in.
 */
using System;
using System.Data;
using cyviRix.Prm.BusinessObject;
using Neo;
using Neo.Core;
using Neo.Database;
using cyviRix.Framework.NeoWrapper;
using static cyviRix.Framework.Util.Logging;
using cyviRix.Framework.Util;
using System.Data.SqlClient;
using System.Web;

namespace cyviRix.Framework.Replication
{
	public class ReplicationClientRegistration
	{
		public bool Execute (IDataStore dataStore)
		{
			return true;
		}

		/// <summary>
		/// check if replication has been done before at least once.
		/// </summary>
		public static bool IsGlobalReplicationDone (ObjectContext oc)
		{
			// The stored procedure must return a single boolean; unboxing a null or DBNull scalar
			// to bool throws instead of returning false.
			DbObjectContextCommand command = new DbObjectContextCommand ("Replication_IsGlobalReplicationDone");
			command.CommandType = System.Data.CommandType.StoredProcedure;
			return (bool)oc.ExecuteScalar (command);
		}

		public static void MarkGlobalReplicationDone (ObjectContext oc)
		{
			// This check keeps a repeat call from marking the machine again and from sending a
			// second completion message.
			if (!IsGlobalReplicationDone (oc)) {
				PRMReplicationUtil replicationUtil = PRMReplicationUtil.Instance (oc);
				DbObjectContextCommand command = new DbObjectContextCommand ("Replication_IsGlobalReplicationDone");
				command.CommandType = System.Data.CommandType.StoredProcedure;
				// The same procedure as the query, with @markAsDone set to true, is used here to
				// write the flag instead of reading it.
				command.AddParameter ("@markAsDone", true);
				oc.ExecuteNonQuery (command);
				string message = string.Format ("Initial replication had completed for {0}", Environment.MachineName);
				replicationUtil.SendReplicationMessage (oc, message, string.Empty, Guid.Empty);
				// Saves only when the context holds pending changes after the message is sent;
				// otherwise no save is attempted.
				if (oc.HasChanges) {
					oc.SaveChanges (true);
				}
			}
		}

		public static void ActivateClient (ObjectContext oc)
		{
			DbObjectContextCommand command;

			PRMReplicationUtil replicationUtil = PRMReplicationUtil.Instance (oc);
			Guid cacheMachineUid = replicationUtil.GetMachineUid (Environment.MachineName, oc);
			// An empty Guid means this machine has no row in ListCacheMachine, so the error is
			// logged and nothing is registered.
			if (cacheMachineUid == Guid.Empty) {
				MyLogger.Error ("Failed to find ourself in ListCacheMachine - Initial replication can't be marked complete");
				return;
			}
			command = new DbObjectContextCommand ("Replication_RegisterCacheClient");
			command.CommandType = System.Data.CommandType.StoredProcedure;
			command.AddParameter ("@cacheClientUid", cacheMachineUid);
			command.AddParameter ("@unregister", false);
			// Sends the rule configuration as its serialized OuterXml text, together with the
			// current UTC time as the first install date.
			command.AddParameter ("@ruleConfigXml", ReplicationRuleConfig.GetConfigXmlWithEntityMapValidation ().OuterXml);
			command.AddParameter ("@onCacheClient", true);
			command.AddParameter ("@firstInstallDate", DateTime.UtcNow);
			oc.ExecuteNonQuery (command);
		}
	}
}
