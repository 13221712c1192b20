using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Replication;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Database;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// The retriever's process options, object detail reading, purge, and the commit-failure steps the rest of the
    /// class calls (missing rows, unique indexes, merge references, deleted items).
    /// </summary>
    public abstract partial class ReplicationDataRetriever
    {
        /// <summary>The query hint the retriever's selects use (from the Replication.OverwriteQueryHint setting).</summary>
        public SqlQueryOptimize? QueryOptimizeOption { get { return _SqlQueryOptimizeOption; } }

        /// <summary>Whether the object detail XML names at least one table entry.</summary>
        protected bool IsObjectDetailXMLValid
        {
            get { return _objectDetailDocument != null && _objectDetailDocument.SelectNodes("tables/table").Count > 0; }
        }

        /// <summary>
        /// Reads the process options of the database: the Replication.OverwriteQueryHint setting's XML (kept as
        /// OverrideQueryHintXML) and its QueryOptimizeOption for this root table or for all tables.
        /// </summary>
        protected void LoadProcessOption()
        {
            _overrideQueryHintXML = string.Empty;
            _SqlQueryOptimizeOption = null;
            using (ObjectContext context = Context.GetObjectContext(GetType().ToString(), true))
            {
                ReplicationSettings setting = new ReplicationSettingsFactory(context).FindFirst("Name = {0}", ReplicationConstants.OverrideQueryHintSetting);
                if (setting == null || string.IsNullOrEmpty(setting.XMLValue))
                {
                    return;
                }
                _overrideQueryHintXML = setting.XMLValue;
                XmlDocument document = new XmlDocument();
                document.LoadXml(setting.XMLValue);
                XmlElement option = document.SelectNodes("//*[@" + ReplicationConstants._queryOptimizeOptionAttributeTag + "]").OfType<XmlElement>()
                    .OrderBy(e => e.GetAttribute(ReplicationConstants._tableNameAttributeTag) == RootTable ? 0 : 1)
                    .FirstOrDefault(e => e.GetAttribute(ReplicationConstants._tableNameAttributeTag) == RootTable
                        || e.GetAttribute(ReplicationConstants._tableNameAttributeTag) == ReplicationConstants._allTablesAttributeValue
                        || string.IsNullOrEmpty(e.GetAttribute(ReplicationConstants._tableNameAttributeTag)));
                SqlQueryOptimize value;
                if (option != null && Enum.TryParse(option.GetAttribute(ReplicationConstants._queryOptimizeOptionAttributeTag), true, out value))
                {
                    _SqlQueryOptimizeOption = value;
                }
            }
        }

        /// <summary>
        /// The table's sync values from the object detail XML (its first entry): server date, anchor, last sync,
        /// process start and last external sync; null for what the entry doesn't hold.
        /// </summary>
        protected void GetObjectLastSync(string tableName, out object serverDate, out long? lastSyncReceivedAnchor, out DateTime? lastSyncDate,
            out DateTime? processStartDateTime, out DateTime? lastExternalSyncDate)
        {
            serverDate = null;
            lastSyncReceivedAnchor = null;
            lastSyncDate = processStartDateTime = lastExternalSyncDate = null;
            XmlElement entry = IsObjectDetailXMLValid ? GetObjectDetailXML().Where(s => s.Key.Equals(tableName)).SelectMany(s => s).FirstOrDefault() : null;
            if (entry == null)
            {
                return;
            }
            long anchor;
            if (long.TryParse(entry.GetAttribute(ReplicationConstants._lastSyncReceivedAnchorAttributeTag), out anchor))
            {
                lastSyncReceivedAnchor = anchor;
            }
            lastSyncDate = ReadDate(entry, ReplicationConstants._lastSyncDateAttributeTag);
            processStartDateTime = ReadDate(entry, "ProcessStartDateTime");
            lastExternalSyncDate = ReadDate(entry, "LastExternalSyncDate");
            serverDate = ReadDate(entry, "ServerDate");
        }

        private static DateTime? ReadDate(XmlElement element, string attribute)
        {
            DateTime value;
            return DateTime.TryParse(element.GetAttribute(attribute), CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : (DateTime?)null;
        }

        /// <summary>Purges the object (and the rows that depend on it) from the cache server's database.</summary>
        protected void DoPurge(Guid cacheMachineUid, string tableName, Guid objectUid)
        {
            string objectToPurgeXML = string.Format(ReplicationConstants._rootElement_FMT,
                new XElement("object", new XAttribute("tableName", tableName), new XAttribute("ObjectUid", objectUid),
                    new XAttribute(ReplicationConstants._lastSyncDateAttributeTag, _ru.FirstInstallDate.ToString("s")),
                    new XAttribute(ReplicationConstants._lastSyncReceivedAnchorAttributeTag, LastSyncReceivedAnchor)) + "\r\n");
            using (ReplicationUtilities utilities = new ReplicationUtilities())
            {
                utilities.PurgeObject(Context, Environment.MachineName, cacheMachineUid, objectToPurgeXML);
            }
        }

        /// <summary>
        /// Checks the delete items of an upload before they are sent: each must name a table of the data model and
        /// a valid object key.
        /// </summary>
        protected void ValidateDeletedItems(Guid cacheMachineUid, bool isUpload, string deleteXML)
        {
            if (!isUpload)
            {
                return;
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml(deleteXML);
            foreach (XmlElement table in document.SelectNodes("root/DeleteItem/object/table"))
            {
                string tableName = table.GetAttribute("name");
                if (!DBInfo.TableExists(tableName) || !IsObjectValid(table.GetAttribute("value")))
                {
                    throw new ReplicationConfigurationException(string.Format("Invalid delete item for cache machine {0}: {1}", cacheMachineUid, table.OuterXml));
                }
            }
        }

        /// <summary>
        /// The unique index a failed row ran into (its index element, else the data model's unique index holding the
        /// row's column); overridden when the index is on the primary key alone, so the clash is the same object.
        /// </summary>
        protected bool HasOverrideUniqueIndex(XmlElement failedToCommitElement, List<string> primaryKeyColumnNames, out string indexName)
        {
            string tableName = failedToCommitElement.GetAttribute("name");
            XmlElement index = failedToCommitElement.SelectSingleNode(ReplicationConstants._indexElementTag) as XmlElement;
            indexName = index != null ? index.GetAttribute("name") : failedToCommitElement.GetAttribute(ReplicationConstants._indexElementTag);
            IEntityMap map = ObjectContext.EntityMapFactory.GetMap(tableName);
            if (string.IsNullOrEmpty(indexName))
            {
                string column = failedToCommitElement.GetAttribute("column");
                indexName = map.UniqueIndexes.FirstOrDefault(i => map.GetUniqueIndexColumns(i).Contains(column)) ?? string.Empty;
            }
            if (string.IsNullOrEmpty(indexName))
            {
                return false;
            }
            string[] columns = map.GetUniqueIndexColumns(indexName) ?? new string[0];
            return columns.Length > 0 && columns.All(primaryKeyColumnNames.Contains);
        }

        /// <summary>A clash on an overridden (primary key) index: the incoming row is the object already there, so it leaves the batch.</summary>
        protected void HandleUniqueIndexException(Guid cacheMachineUid, bool isUpload, XmlElement failedToCommitElement, string tableName, List<ICacheTableValues> ctvsResults)
        {
            string keyColumn = ReplicationConfigUtil.GetPrimaryKeyColumns(tableName)[0];
            object key = ReplicationConfigUtil.ChangeType(failedToCommitElement.GetAttribute("value"), ReplicationConfigUtil.GetPropertyType(tableName, keyColumn));
            ClientCacheManagerUtil.RemoveIChangeValues(tableName, keyColumn, new List<object> { key }, ctvsResults);
            Logger?.Info(string.Format("Replication: {0} {1} already stands under its unique index; left out of the commit ({2}).", tableName, key, isUpload ? "upload" : "download"));
        }

        /// <summary>
        /// Runs the unique index statements (disable before a merge, rebuild after) on the database the rows are
        /// committed to: the master's for an upload, the cache server's for a download.
        /// </summary>
        protected void ExecuteUniqueIndexSql(Guid cacheMachineUid, bool isUpload, List<string> sqlList)
        {
            if (sqlList == null || sqlList.Count == 0)
            {
                return;
            }
            IDBContext database = Servers == null ? Context : (isUpload ? Servers.MasterServer.PrmDatabase : Servers.CacheServer.PrmDatabase);
            using (ObjectContext context = database.GetObjectContext(GetType().ToString(), true))
            {
                context.ExecuteNonQuery(sqlList.Select(sql => (IDataStoreCommand)new DbObjectContextCommand(sql)).ToArray());
            }
        }

        /// <summary>
        /// Rows the other side reported missing (MissingDataRow_Constraint objects with their table elements) leave
        /// the batch so the rest commits; true when any was taken out.
        /// </summary>
        protected bool HandleMissingDataConstraintException(Guid cacheMachineUid, bool isUpload, List<ICacheTableValues> ctvsResults, List<string> committedTables,
            List<XmlElement> failedToCommitRows, ref List<XmlElement> delElements)
        {
            bool handled = false;
            foreach (XmlElement table in failedToCommitRows.SelectMany(o => o.SelectNodes("table").OfType<XmlElement>()))
            {
                string tableName = table.GetAttribute("name");
                string column = table.GetAttribute("column");
                if (string.IsNullOrEmpty(column))
                {
                    column = ReplicationConfigUtil.GetPrimaryKeyColumns(tableName)[0];
                }
                object key = ReplicationConfigUtil.ChangeType(table.GetAttribute("value"), ReplicationConfigUtil.GetPropertyType(tableName, column));
                ClientCacheManagerUtil.RemoveIChangeValues(tableName, column, new List<object> { key }, ctvsResults);
                handled = true;
            }
            return handled;
        }

        /// <summary>
        /// After unique-index clashes were resolved by delete or merge: the tables of those rows wait in remCtvs
        /// (merged back by the caller), and no delete item is left for a resolved row.
        /// </summary>
        protected void UniqueIndexExceptionUpdateResult(List<ICacheTableValues> ctvsResults, List<XmlElement> commitItemElements, List<ICacheTableValues> remCtvs, ref List<XmlElement> delElements)
        {
            foreach (XmlElement element in commitItemElements)
            {
                string tableName = element.GetAttribute("name");
                string value = element.GetAttribute("value");
                foreach (ICacheTableValues ctv in ctvsResults.Where(c => c.TableName == tableName).ToList())
                {
                    ctvsResults.Remove(ctv);
                    remCtvs.Add(ctv);
                }
                delElements = delElements.Where(d => !d.SelectNodes("table").OfType<XmlElement>()
                    .Any(t => t.GetAttribute("name") == tableName && t.GetAttribute("value").Equals(value, StringComparison.OrdinalIgnoreCase))).ToList();
            }
        }

        /// <summary>
        /// Merge entries whose object isn't in the cache can still be the target of other entries (A into B, B into
        /// C): those entries are pointed at the final object, and the entry stays to be applied (validList).
        /// </summary>
        protected void FixMergeElementReference(Guid cacheMachineUid, bool isUpload, List<XmlElement> mergeEntries, List<XmlElement> mergeElements, List<XmlElement> validList)
        {
            foreach (XmlElement entry in mergeEntries)
            {
                string objectUid = entry.GetAttribute("ObjectUid");
                List<XmlElement> referencing = mergeElements.Where(m => m != entry && m.GetAttribute("tableName") == entry.GetAttribute("tableName")
                    && m.GetAttribute("MergeNewObjectUid").Equals(objectUid, StringComparison.OrdinalIgnoreCase)).ToList();
                foreach (XmlElement other in referencing)
                {
                    other.SetAttribute("MergeNewObjectUid", entry.GetAttribute("MergeNewObjectUid"));
                    other.SetAttribute("MergeNewName", entry.GetAttribute("MergeNewName"));
                }
                if (referencing.Count > 0)
                {
                    validList.Add(entry);
                }
            }
        }

        /// <summary>Lets go of what the retriever holds (documents, relation map, exclusion list).</summary>
        protected void ReleaseResource()
        {
            _tablesToReplicate = null;
            _objectDetailDocument = null;
            _maxRowsToRetryDocument = null;
            _forcedRelationshipDocument = null;
            _changeContextToExclude = null;
            _lastCopiedObject = null;
        }
    }
}
