/*
 * Exports SQL Server databases for a cache machine and records where replication should resume.
 * Execute stores the data store, builds a DBContext from it, then exports the main, "_Attachment"
 * and "_Drug" databases, or only "_Drug". Each export reads the change-tracking version as an
 * anchor, writes a full backup file, then stores that anchor in ReplicationFilter for every
 * configured table of that database.
 */
using Neo.Core;
using Neo.Database;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using cyviRix.Framework.Context;
using cyviRix.Framework.NeoWrapper;
namespace FrameworkBO.Replication
{
    public class ReplicationExportDatabase
    {
        protected IDbDataStore dbDataStore;
        protected DBContext dbContext;
        public ReplicationExportDatabase()
        {

        }

        public bool Execute(IDbDataStore dbDataStore, Guid cacheMachineUid, string path, bool drugDatabaseOnly)
        {
            this.dbDataStore = dbDataStore;
            // Callers must pass an ISqlDataStore; otherwise dbContext is never set here and
            // ExportDatabase dereferences it.
            ISqlDataStore sqlDataStore = dbDataStore as ISqlDataStore;
            if (sqlDataStore != null)
            {
                this.dbContext = new DBContext(sqlDataStore.DatabaseServer, sqlDataStore.Database);
            }
            if (drugDatabaseOnly == false)
            {
                this.ExportDatabase(cacheMachineUid, null, path);
                this.ExportDatabase(cacheMachineUid, "Attachment", path);
            }
            this.ExportDatabase(cacheMachineUid, "Drug", path);
            return true;
        }

        protected void ExportDatabase(Guid cacheMachineUid, string suffix, string path)
        {
            DBContext newContext;
            long anchor;

            if (string.IsNullOrEmpty(suffix))
            {
                newContext = this.dbContext;
            }
            else
            {
                // Same server, database name plus suffix: "Clinic" with "Drug" becomes
                // "Clinic_Drug".
                newContext = new DBContext(((ServerContext)this.dbContext).Server, this.dbContext.Database + "_" + suffix);
            }

            using (var connection = new SqlConnection(newContext.ConnectString))
            {
                connection.Open();
                using (var command = new SqlCommand("SELECT CHANGE_TRACKING_CURRENT_VERSION()", connection))
                {
                    // The anchor is read before the backup, so changes made while the backup runs
                    // are after the anchor and get sent later rather than skipped.
                    // CHANGE_TRACKING_CURRENT_VERSION returns NULL when change tracking is off,
                    // and the cast then throws.
                    anchor = (long)command.ExecuteScalar();
                }
            }

            using (var connection = new SqlConnection(newContext.ConnectString))
            {
                connection.Open();
                using (var command = new SqlCommand("BACKUP DATABASE @databaseName TO DISK=@backupDirectory WITH INIT, NOUNLOAD, NOSKIP, STATS = 10, NOFORMAT", connection))
                {
                    command.CommandTimeout = 300;
                    command.Parameters.Add("@databaseName", SqlDbType.VarChar).Value = newContext.Database;
                    // For path "D:\Export" and "Clinic_Drug" this gives
                    // "D:\Export\Clinic_Drug.BAK"; WITH INIT overwrites earlier backup sets in
                    // that file.
                    string filename = Path.Combine(path, newContext.Database) + ".BAK";
                    command.Parameters.Add("@backupDirectory", SqlDbType.VarChar).Value = filename;
                    command.ExecuteScalar();
                }
            }
            XmlNodeList tableList;
            if (string.IsNullOrEmpty(suffix))
            {
                // Tables without a Suffix attribute belong to the main database.
                tableList = ReplicationRuleConfig.XmlDocument.SelectNodes("//tables/table[not(@Suffix)]");
            }
            else
            {
                tableList = ReplicationRuleConfig.XmlDocument.SelectNodes("//tables/table[@Suffix='" + suffix + "']");
            }

            string updateCommand = "UPDATE ReplicationFilter SET LastSyncReceivedAnchor = @anchor WHERE TableName = @tableName AND CacheMachineUid = @cacheMachineUid";
            foreach (XmlElement element in tableList)
            {
                string tableName = element.GetAttribute("name");
                DataStoreCommand updateCommandDynamic = new DataStoreCommand(updateCommand);
                updateCommandDynamic.AddParameter("anchor", anchor);
                updateCommandDynamic.AddParameter("tableName", tableName);
                updateCommandDynamic.AddParameter("cacheMachineUid", cacheMachineUid);
                // The update runs through dbDataStore, so ReplicationFilter rows are written in
                // the store's own database, not the suffixed one; a table with no matching row
                // changes nothing.
                this.dbDataStore.ExecuteNonQuery(updateCommandDynamic);
            }
        }

    }
}
