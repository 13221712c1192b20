using System.Collections.Generic;
using System.Data;
using System.Linq;
using cyviRix.Framework.Context;
using log4net;
using Neo.Core;
using Neo.Database;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// Sets up a database for replication: SQL Server change tracking on the database and on the replicated tables
    /// (a SQL Server feature: the statements run on the database's store), and whether the database is a cache.
    /// </summary>
    public static class ReplicationMigration
    {
        /// <summary>An empty string when change tracking is on for the database, else what is missing.</summary>
        public static string IsSqlChangeTrackingEnabled(DBContext dbContext, bool onCacheMachine)
        {
            using (ObjectContext context = dbContext.GetObjectContext(typeof(ReplicationMigration).ToString()))
            {
                DbObjectContextCommand command = new DbObjectContextCommand("SELECT COUNT(*) FROM sys.change_tracking_databases WHERE database_id = DB_ID(@database)");
                command.AddParameter("@database", dbContext.Database);
                object count = context.ExecuteScalar(command);
                return count is int && (int)count > 0 ? string.Empty : string.Format("SQL change tracking is not enabled on {0} ({1}).", dbContext.Database, onCacheMachine ? "cache machine" : "master");
            }
        }

        public static void EnableSqlChangeTracking(DBContext dbContext, bool onCacheMachine)
        {
            EnableSqlChangeTracking(dbContext, onCacheMachine, false, null, null);
        }

        /// <summary>
        /// Turns change tracking on for the database and for the tables (all replicated tables of the rules when
        /// none are named); the tables' tracking is switched off first when reset.
        /// </summary>
        public static void EnableSqlChangeTracking(DBContext dbContext, bool onCacheMachine, bool reset, List<string> tables, ILog logger)
        {
            tables = tables ?? PRMReplicationUtil.Instance(dbContext).DBInfo.ReplicatedTablesDocument.SelectNodes(ReplicationConstants._selectReplicatedTables_XPATH)
                .Cast<System.Xml.XmlElement>().Select(e => e.GetAttribute(ReplicationConstants._tableNameAttributeTag)).ToList();
            List<IDataStoreCommand> commands = new List<IDataStoreCommand>
            {
                new DbObjectContextCommand(string.Format("IF NOT EXISTS (SELECT 1 FROM sys.change_tracking_databases WHERE database_id = DB_ID()) ALTER DATABASE [{0}] SET CHANGE_TRACKING = ON (CHANGE_RETENTION = 14 DAYS, AUTO_CLEANUP = ON)", dbContext.Database))
            };
            foreach (string table in tables)
            {
                if (reset)
                {
                    commands.Add(new DbObjectContextCommand(string.Format("IF EXISTS (SELECT 1 FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID('[dbo].[{0}]')) ALTER TABLE [dbo].[{0}] DISABLE CHANGE_TRACKING", table)));
                }
                commands.Add(new DbObjectContextCommand(string.Format("IF NOT EXISTS (SELECT 1 FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID('[dbo].[{0}]')) ALTER TABLE [dbo].[{0}] ENABLE CHANGE_TRACKING", table)));
            }
            logger?.Info(string.Format("Replication: enabling SQL change tracking on {0} ({1} tables, {2})", dbContext.Database, tables.Count, onCacheMachine ? "cache machine" : "master"));
            using (ObjectContext context = dbContext.GetObjectContext(typeof(ReplicationMigration).ToString(), true))
            {
                context.ExecuteNonQuery(commands.ToArray());
            }
        }

        /// <summary>Whether the database is a cache (replicated) database of this server.</summary>
        public static bool IsReplicatedDB(DBContext dbContext)
        {
            return dbContext.IsReplicatedDB();
        }
    }
}
