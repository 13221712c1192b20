using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Xml;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Replication;
using cyviRix.FrameworkBO.Util;
using log4net;
using Neo.Core;
using Neo.Database;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// Applying merge and delete items to a database (through the data model), and the object queries (SQL Server
    /// FOR XML selects, values as parameters) the delete, merge and purge steps read.
    /// </summary>
    public partial class ReplicationUtilities
    {
        /// <summary>Records a handled queue item once; an empty uid is no queue item.</summary>
        protected static void AddItem(List<Guid> queueItems, Guid queueItemUid)
        {
            if (queueItemUid != Guid.Empty && !queueItems.Contains(queueItemUid))
            {
                queueItems.Add(queueItemUid);
            }
        }

        /// <summary>
        /// Merges the object oldUid of the table into newUid: every row that points at the old object (the foreign
        /// keys the data model declares to the table) is pointed at the new one, and the old object is deleted.
        /// </summary>
        protected void ApplyMergeItem(IDBContext dbContext, string machineName, Guid cacheMachineUid, string tableName, Guid oldUid, string oldName, Guid newUid, string newName)
        {
            if (string.IsNullOrEmpty(tableName) || oldUid == Guid.Empty || newUid == Guid.Empty || oldUid == newUid)
            {
                return;
            }
            IReplicationDBInfo dbInfo = PRMReplicationUtil.Instance(dbContext).DBInfo;
            List<string> fkTables = new List<string>(), fkColumns = new List<string>();
            dbInfo.GetForeignKeysToMe(tableName, fkTables, fkColumns);
            using (ObjectContext context = dbContext.GetObjectContext(GetType().ToString(), true))
            {
                for (int i = 0; i < fkTables.Count; i++)
                {
                    IEntityMap map = ObjectContext.EntityMapFactory.GetMap(fkTables[i]);
                    foreach (IEntityObject row in context.GetObjects(new FetchSpecification(map, Qualifier.Format(fkColumns[i] + " = {0}", oldUid))).Cast<IEntityObject>().ToList())
                    {
                        row.Row[fkColumns[i]] = newUid;
                    }
                }
                IEntityObject old = context.GetObjectFromTable(tableName, oldUid);
                if (old != null)
                {
                    context.DeleteObject(old);
                }
                context.SaveChanges();
            }
            Logging.LogMessage(Logging.MyAppLogger, string.Format("Merged {0} {1} ({2}) into {3} ({4}) for {5}", tableName, oldUid, oldName, newUid, newName, machineName));
        }

        /// <summary>
        /// Deletes the objects of the delete items (root/DeleteItem/object/table name, column, value, ReplicationQueueUid)
        /// one item at a time; a failed item is kept in exceptionInfoList (grouped by exception) for retry or report.
        /// </summary>
        protected void ApplyDeleteItem(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isUpload, PRMReplicationUtil prmReplicationUtil, formatting myFrm,
            List<XmlElement> items, List<Guid> deletedQueueItems, List<ExceptionInfo> exceptionInfoList, ILog logger)
        {
            foreach (XmlElement item in items)
            {
                try
                {
                    using (ObjectContext context = dbContext.GetObjectContext(GetType().ToString(), true))
                    {
                        foreach (XmlElement table in item.SelectNodes("table"))
                        {
                            string tableName = table.GetAttribute("name");
                            string column = table.GetAttribute("column");
                            IEntityMap map = ObjectContext.EntityMapFactory.GetMap(tableName);
                            object value = ReplicationConfigUtil.ChangeType(table.GetAttribute("value"), map.GetPropertyType(string.IsNullOrEmpty(column) ? map.PrimaryKeyColumn : column));
                            IEntityObject entity = string.IsNullOrEmpty(column) || column == map.PrimaryKeyColumn
                                ? context.GetObjectFromTable(tableName, value)
                                : context.GetObject(new FetchSpecification(map, Qualifier.Format(column + " = {0}", value)));
                            if (entity != null)
                            {
                                context.DeleteObject(entity);
                            }
                        }
                        context.SaveChanges();
                    }
                    foreach (XmlElement table in item.SelectNodes("table"))
                    {
                        Guid queueItemUid;
                        AddItem(deletedQueueItems, myFrm.TryParse(table.GetAttribute(ReplicationConstants._replicationQueueUidAttributeTag), out queueItemUid) ? queueItemUid : Guid.Empty);
                    }
                }
                catch (Exception ex)
                {
                    if (ReplicationExceptionUtil.IsFatalException(ex))
                    {
                        throw;
                    }
                    Logging.LogError(logger, string.Format("Failed to delete {0} ({1})", item.OuterXml, isUpload ? "upload" : "download"), ex);
                    ExceptionInfo info = exceptionInfoList.Find(s => s.FaultException.ToString().Equals(ex.ToString()));
                    if (info == null)
                    {
                        exceptionInfoList.Add(new ExceptionInfo(ex, item.OuterXml));
                    }
                    else if (!info.FailedToCommitItems.Contains(item.OuterXml))
                    {
                        info.FailedToCommitItems.Add(item.OuterXml);
                    }
                }
            }
        }

        /// <summary>
        /// The delete commands of a purged row, the rows that depend on it first (following the foreign keys the
        /// data model declares to each table), each keyed by the row's uid as @uid.
        /// </summary>
        protected void RowToDelete(SqlConnection connection, string tableName, Guid uid, long lastSyncReceivedAnchor, PRMReplicationUtil prmReplicationUtil,
            List<IDataStoreCommand> batchCommands, ILog logger)
        {
            string key = prmReplicationUtil.DBInfo.GetPrimaryKey(tableName)[0];
            AddDeletes(connection.Database, tableName, string.Format("[{0}] = @uid", key), prmReplicationUtil.DBInfo, new HashSet<string>(StringComparer.OrdinalIgnoreCase), uid, batchCommands);
            Logging.LogMessage(logger, string.Format("Purge {0} {1}: {2} delete statements (anchor {3})", tableName, uid, batchCommands.Count, lastSyncReceivedAnchor));
        }

        private static void AddDeletes(string database, string tableName, string where, IReplicationDBInfo dbInfo, HashSet<string> visited, Guid uid, List<IDataStoreCommand> batchCommands)
        {
            if (!visited.Add(tableName))
            {
                return;
            }
            string key = dbInfo.GetPrimaryKey(tableName)[0];
            List<string> fkTables = new List<string>(), fkColumns = new List<string>();
            dbInfo.GetForeignKeysToMe(tableName, fkTables, fkColumns);
            for (int i = 0; i < fkTables.Count; i++)
            {
                AddDeletes(database, fkTables[i], string.Format("[{0}] IN (SELECT [{1}] FROM [{2}]..[{3}] WHERE {4})", fkColumns[i], key,
                    ReplicationConfigUtil.GetDBForTable(database, tableName), tableName, where), dbInfo, visited, uid, batchCommands);
            }
            DbObjectContextCommand command = new DbObjectContextCommand(string.Format("DELETE FROM [{0}]..[{1}] WHERE {2}", ReplicationConfigUtil.GetDBForTable(database, tableName), tableName, where));
            command.AddParameter("@uid", uid);
            batchCommands.Add(command);
        }

        /// <summary>The rows of the table whose column holds @column, as &lt;object tableName ObjectUid/&gt; XML; empty when the table has no such column.</summary>
        protected string BuildReferencedKeyValue_QRY(IDBContext dbContext, string tableName, string columnName, object objectValue, long lastSyncReceivedAnchor)
        {
            IReplicationDBInfo dbInfo = PRMReplicationUtil.Instance(dbContext).DBInfo;
            if (!dbInfo.TableExists(tableName) || !dbInfo.GetColumns(tableName).Contains(columnName))
            {
                return string.Empty;
            }
            return string.Format("SELECT CAST((SELECT '{1}' AS [@tableName], t.[{2}] AS [@ObjectUid] FROM [{0}]..[{1}] AS t WHERE t.[{3}] = @{3} FOR XML PATH('object')) AS nvarchar(max))",
                ReplicationConfigUtil.GetDBForTable(dbContext.Database, tableName), tableName, dbInfo.GetPrimaryKey(tableName)[0], columnName);
        }

        /// <summary>The head of the object query: the table variable the per-table queries fill.</summary>
        protected static string BuildObjectTBLXML_QRY(string tableName, string primaryKeyName)
        {
            return "DECLARE @objects TABLE (ObjectXML xml);\r\n";
        }

        /// <summary>
        /// Adds the objects of @&lt;table&gt;_XML (root/object ObjectUid) that the table holds, as &lt;object tableName
        /// ObjectUid LastModifiedDate IsDeleted="0"/&gt;.
        /// </summary>
        protected static string BuildObjectXML_QRY(string dbName, string tableName, string primaryKeyName, string keyColumn)
        {
            string lastModified = ReplicationConfigUtil.HasLastModifiedDateColumn(tableName) ? string.Format(", t.[{0}] AS [@LastModifiedDate]", ReplicationConstants.LastModifiedDate) : string.Empty;
            return string.Format("INSERT INTO @objects (ObjectXML) SELECT (SELECT '{1}' AS [@tableName], t.[{2}] AS [@ObjectUid]{4}, 0 AS [@IsDeleted] FOR XML PATH('object'), TYPE) "
                + "FROM [{0}]..[{1}] AS t INNER JOIN @{1}_XML.nodes('/root/object') AS x(o) ON t.[{3}] = x.o.value('@ObjectUid', 'uniqueidentifier');\r\n",
                dbName, tableName, primaryKeyName, keyColumn, lastModified);
        }

        /// <summary>The tail of the object query: the collected objects as one XML text.</summary>
        protected static string BuildObjectResultXML_QRY()
        {
            return "SELECT CAST((SELECT ObjectXML AS [*] FROM @objects FOR XML PATH('')) AS nvarchar(max));";
        }

        /// <summary>
        /// The object that holds the failed row's value (table element name, column, value) under its unique index,
        /// as &lt;object tableName ObjectUid LastModifiedDate/&gt;; null when the table or column is unknown.
        /// </summary>
        protected DbObjectContextCommand BuildObjectXML_QRY(IDBContext dbContext, PRMReplicationUtil prmReplicationUtil, XmlElement tableNode)
        {
            string tableName = tableNode.GetAttribute("name");
            string column = tableNode.GetAttribute("column");
            if (!prmReplicationUtil.DBInfo.TableExists(tableName) || !prmReplicationUtil.DBInfo.GetColumns(tableName).Contains(column))
            {
                return null;
            }
            string lastModified = ReplicationConfigUtil.HasLastModifiedDateColumn(tableName) ? string.Format(", t.[{0}] AS [@LastModifiedDate]", ReplicationConstants.LastModifiedDate) : string.Empty;
            DbObjectContextCommand command = new DbObjectContextCommand(string.Format("SELECT CAST((SELECT TOP 1 '{1}' AS [@tableName], t.[{2}] AS [@ObjectUid]{4} FROM [{0}]..[{1}] AS t WHERE t.[{3}] = @value FOR XML PATH('object')) AS nvarchar(max))",
                ReplicationConfigUtil.GetDBForTable(dbContext.Database, tableName), tableName, prmReplicationUtil.DBInfo.GetPrimaryKey(tableName)[0], column, lastModified));
            command.Timeout = 1800;
            command.AddParameter("@value", ReplicationConfigUtil.ChangeType(tableNode.GetAttribute("value"), ReplicationConfigUtil.GetPropertyType(tableName, column)));
            return command;
        }
    }
}
