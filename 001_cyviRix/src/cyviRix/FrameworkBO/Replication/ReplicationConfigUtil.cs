/*
 * Answers questions about replicated tables from two sources: the entity maps, for columns, keys,
 * types and relations, and the replication rule XML, for lock, processor, SelectBy,
 * ReplicateIfValue and row exclusions. The SQL helpers write text pieces into a StringBuilder and
 * values into the SqlCommand's parameters. Helpers that share a parameter name check Contains
 * first, so several passes can build up one command. For a change sync with a Sync_Version, a
 * snapshot id is made; AddCreateTempTable copies CHANGETABLE into that snapshot, and
 * BuildRetrieveDeleteRow reads deletes from it. The collected keys are later sent in batches by
 * BuildObjectXML and read back by BuildSelectList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Replication;
using cyviRix.Framework.Util;
using log4net;
using Neo.Core;

namespace cyviRix.FrameworkBO.Replication
{
    /// <summary>
    /// Table facts for replication (columns, keys, types from the entity maps; flags and filters from the
    /// replication rule config in ReplicationRuleConfig) and the pieces of the change-tracking SQL the client
    /// cache manager puts together. Values always go into the command as parameters.
    /// </summary>
    public static class ReplicationConfigUtil
    {
        /// <summary>
        /// The change-table alias that the change-context filter always writes, and that the
        /// snapshot copy also gives its change table.
        /// </summary>
        private const string ChangeAlias = "ct";

        #region table facts

        private static IEntityMap Map(string tableName)
        {
            // Every table fact is looked up again through the shared entity map factory; nothing
            // is cached here.
            return ObjectContext.EntityMapFactory.GetMap(tableName);
        }

        public static bool TableExists(string tableName)
        {
            // A table counts as missing both when the factory returns no map and when it throws a
            // NeoException; any other exception passes through.
            try
            {
                return Map(tableName) != null;
            }
            catch (NeoException)
            {
                return false;
            }
        }

        /// <summary>
        /// The lookups below have no guard, so an unknown table throws, either from GetMap or on
        /// the null map it returns.
        /// </summary>
        public static List<string> GetPrimaryKeyColumns(string tableName) { return Map(tableName).PrimaryKeyColumns.ToList(); }

        public static List<string> GetColumns(string tableName) { return Map(tableName).Columns.ToList(); }

        public static int ColumnsLength(string tableName) { return Map(tableName).Columns.Length; }

        public static int GetPropertyOrdinal(string tableName, string columnName) { return Map(tableName).GetPropertyOrdinal(columnName); }

        public static Type GetPropertyType(string tableName, string columnName) { return Map(tableName).GetPropertyType(columnName); }

        public static SqlDbType GetPropertySqlType(string tableName, string columnName) { return Map(tableName).GetPropertySqlType(columnName); }

        public static bool HasLastModifiedDateColumn(string tableName) { return Map(tableName).HasColumn(ReplicationConstants.LastModifiedDate); }

        public static bool HasLastModifiedByUidColumn(string tableName) { return Map(tableName).HasColumn(ReplicationConstants.LastModifiedByUid); }

        /// <summary>The to-one relations of the table: the ones that lead to a parent table.</summary>
        public static List<string> GetRelations(string tableName)
        {
            IEntityMap map = Map(tableName);
            // Relations are filtered by the kind in their RelationInfo, so to-many relations never
            // appear.
            return map.Relations.Where(r => map.GetRelationInfo(r).Kind == RelationKind.ToOne).ToList();
        }

        public static string GetRelationParentEntityTableName(string tableName, string relationName)
        {
            return Map(tableName).GetRelationInfo(relationName).ParentEntity.TableName;
        }

        /// <summary>Raw attachments live in the attachment database (database + "_Attachment"), every other table in the database itself.</summary>
        public static string GetDBForTable(string database, string tableName)
        {
            return tableName == ReplicationConstants.RawAttachment ? database + ReplicationConstants.RawAttachmentDBSuffux : database;
        }

        /// <summary>A stored text value as a value of the given column type.</summary>
        public static object ChangeType(object value, Type type)
        {
            // A nullable column type is converted to its underlying type, for example int? to int.
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            // Null, DBNull, and an empty string for any non-string type all give null; an empty
            // string for a string column stays empty.
            if (value == null || value is DBNull || (value is string && ((string)value).Length == 0 && target != typeof(string)))
            {
                return null;
            }
            // A value that is already of the target type is returned unchanged.
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            // Guids are parsed from the value's text, because Convert.ChangeType cannot produce a
            // Guid.
            if (target == typeof(Guid))
            {
                return new Guid(value.ToString());
            }
            // Date text is parsed with the invariant culture, so the result does not depend on the
            // machine's culture settings.
            if (target == typeof(DateTime) && value is string)
            {
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            }
            // Everything else goes through Convert.ChangeType with the invariant culture: the
            // string "42" for an int column becomes 42, and text that cannot be converted throws.
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Both null and Guid.Empty count as no id.
        /// </summary>
        public static bool IsGuidValid(Guid? uid) { return uid.HasValue && uid.Value != Guid.Empty; }

        #endregion

        #region rule config

        private static IEnumerable<XmlElement> TableElements()
        {
            // With no rule document loaded, every rule lookup sees no tables: no locks, no
            // processors and an empty SelectBy.
            XmlDocument document = ReplicationRuleConfig.XmlDocument;
            return document == null ? Enumerable.Empty<XmlElement>() : document.SelectNodes(ReplicationConstants._selectTable_XPATH).OfType<XmlElement>();
        }

        private static XmlElement TableElement(string tableName)
        {
            // Table names are compared exactly, case included, and the first matching element is
            // used.
            return TableElements().FirstOrDefault(t => t.GetAttribute(ReplicationConstants._tableNameAttributeTag) == tableName);
        }

        /// <summary>The tables flagged Lock="True".</summary>
        public static List<XmlElement> LockTableElements()
        {
            // Only the exact text "True" counts; "true" does not.
            return TableElements().Where(t => t.GetAttribute(ReplicationConstants._lockAttributeTag) == "True").ToList();
        }

        /// <summary>The tables that name a processor (ProcessorAQN).</summary>
        public static List<XmlElement> ProcessorAQNElements()
        {
            return TableElements().Where(t => !string.IsNullOrEmpty(t.GetAttribute(ReplicationConstants._processorAQNAttributeTag))).ToList();
        }

        /// <summary>The SelectBy column of the table, empty when it has none.</summary>
        public static string SelectByColumn(string tableName)
        {
            XmlElement table = TableElement(tableName);
            return table == null ? string.Empty : table.GetAttribute(ReplicationConstants._selectByAttributeTag);
        }

        /// <summary>The table's ReplicateIfValue condition (SQL on the table's columns); false when it has none.</summary>
        public static bool GetReplicateIfValueAttribute(string tableName, ref string name, ref string value)
        {
            XmlElement table = TableElement(tableName);
            // An attribute that is present but empty counts as no condition, and name and value
            // are written only when true comes back.
            if (table == null || string.IsNullOrEmpty(table.GetAttribute(ReplicationConstants._replicateIfValueAttributeTag)))
            {
                return false;
            }
            name = ReplicationConstants._replicateIfValueAttributeTag;
            value = table.GetAttribute(ReplicationConstants._replicateIfValueAttributeTag);
            return true;
        }

        /// <summary>True when the table element of the document has search join groups.</summary>
        public static bool HasSearchPaths(XmlDocument replicatedTables, string tableName)
        {
            // This searches the document passed in, not the rule config.
            return replicatedTables != null && replicatedTables.SelectNodes(ReplicationConstants._selectTable_XPATH).OfType<XmlElement>()
                .Any(t => t.GetAttribute(ReplicationConstants._tableNameAttributeTag) == tableName
                    && t.GetElementsByTagName(ReplicationConstants._searchJoinTableGroupElementTag).Count > 0);
        }

        /// <summary>True when a forced relationship of the join context names the table.</summary>
        public static bool HasForcedRelationship(string tableName, XmlDocument joinContext)
        {
            // Any element under a forced relationships element counts, whether the table appears
            // as its table or as its foreign table.
            return joinContext != null && joinContext.GetElementsByTagName(ReplicationConstants._forcedRelationshipsElementTag).OfType<XmlElement>()
                .SelectMany(f => f.GetElementsByTagName("*").OfType<XmlElement>())
                .Any(e => e.GetAttribute(ReplicationConstants._tableNameAttributeTag) == tableName || e.GetAttribute(ReplicationConstants._foreignTableNameAttributeTag) == tableName);
        }

        #endregion

        #region queue and files

        public static string QueueType(bool isUpload) { return isUpload ? ReplicationConstants.TransferDirection_Upload : ReplicationConstants.TransferDirection_Download; }

        /// <summary>The UploadTotal or DownloadTotal of the ReplicationStatus element of the response; null when it has none.</summary>
        public static int? QueueItemTotal(bool isUpload, string response)
        {
            // An empty response has no total; a response that isn't XML makes LoadXml throw.
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }
            var document = new XmlDocument();
            document.LoadXml(response);
            // The status element may be the root or anywhere below it, and the first one found is
            // used.
            XmlElement status = document.DocumentElement.Name == ReplicationConstants._ReplicationStatusElementTag ? document.DocumentElement
                : document.GetElementsByTagName(ReplicationConstants._ReplicationStatusElementTag).OfType<XmlElement>().FirstOrDefault();
            int total;
            string attribute = isUpload ? ReplicationConstants._UploadTotalAttributeTag : ReplicationConstants._DownloadTotalAttributeTag;
            // A missing or non-numeric total attribute also gives null.
            return status != null && int.TryParse(status.GetAttribute(attribute), out total) ? total : (int?)null;
        }

        public static string GetExportDirectoryName(string machineName)
        {
            // The path is the temp folder, then the download directory, then the machine name;
            // CreateDirectory returns the existing directory when it is already there, so repeated
            // calls give the same path.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), ReplicationConstants._DownloadDirectory, machineName)).FullName;
        }

        public static void DeleteFile(string directoryName, string searchPattern, ILog logger)
        {
            // Only files directly in the directory are matched against the pattern; subdirectories
            // are not searched.
            DeleteFile(Directory.GetFiles(directoryName, searchPattern).ToList(), logger);
        }

        /// <summary>Deletes the files; a file that can't be deleted is logged and left.</summary>
        public static void DeleteFile(List<string> files, ILog logger)
        {
            foreach (string file in files)
            {
                try
                {
                    // A failed delete is logged, and the loop goes on to the next file.
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    Logging.LogError(logger, "Replication: unable to delete " + file, ex);
                }
            }
        }

        #endregion

        #region change-tracking SQL

        /// <summary>
        /// Doubles each ] so the name can sit inside [ ] brackets: a]b is written as [a]]b].
        /// </summary>
        private static string Escape(string name) { return name.Replace("]", "]]"); }

        /// <summary>
        /// Gives null when the cache table isn't a ClientCacheManager.CacheTable, and every caller
        /// then treats the extra details as absent.
        /// </summary>
        private static ClientCacheManager.CacheTable Details(ICacheTable cacheTable) { return cacheTable as ClientCacheManager.CacheTable; }

        private static void AddParameter(SqlCommand command, List<string> selectInfos, string name, SqlDbType type, object value)
        {
            // A null value is sent as DBNull, so the parameter still exists in the command.
            command.Parameters.Add(name, type).Value = value ?? DBNull.Value;
            // When selectInfos is given, each parameter is recorded there as name=value text, with
            // byte arrays shown as their ASCII text.
            selectInfos?.Add(name + "=" + (value is byte[] ? Encoding.ASCII.GetString((byte[])value) : Convert.ToString(value, CultureInfo.InvariantCulture)));
        }

        private static string SqlTypeName(string tableName, string columnName)
        {
            // Types not listed here fall back to text keys: VarChar gives varchar(450), and every
            // other unlisted type gives nvarchar(450).
            switch (GetPropertySqlType(tableName, columnName))
            {
                case SqlDbType.UniqueIdentifier: return "uniqueidentifier";
                case SqlDbType.Int: return "int";
                case SqlDbType.BigInt: return "bigint";
                case SqlDbType.SmallInt: return "smallint";
                case SqlDbType.VarChar: return "varchar(450)";
                default: return "nvarchar(450)";
            }
        }

        /// <summary>Appends WHERE before the first condition and AND (or OR) before the others.</summary>
        public static void AddWhereOrAnd(StringBuilder sb, ref bool first, bool useOr)
        {
            // first must start as true for each WHERE clause; after the first call it is false,
            // and later conditions get AND, or OR when useOr is set.
            sb.Append(first ? "WHERE " : useOr ? "\tOR " : "\tAND ");
            first = false;
        }

        /// <summary>
        /// The # prefix makes this a temp table, which lives only in the connection that creates
        /// it.
        /// </summary>
        public static string FormatTempTableName(ICacheTable cacheTable) { return "#repl_" + cacheTable.TableName; }

        public static string FormatTempSqlChangeTrackingTableName(ICacheTable cacheTable, Guid? sqlChangeTrackingID)
        {
            // The id in N format, 32 hex digits with no hyphens, makes the snapshot name unique
            // for each sync; sqlChangeTrackingID must have a value, or .Value throws.
            return "#repl_ct_" + cacheTable.TableName + "_" + sqlChangeTrackingID.Value.ToString("N");
        }

        /// <summary>
        /// A change sync of a table with an upper version bound reads its changes once into a snapshot table, so the
        /// insert/update and the delete passes see the same changes; its id names that table. Null otherwise.
        /// </summary>
        public static Guid? SqlChangeTrackingID(ICacheTable cacheTable, bool fullSync)
        {
            // A new Guid is made on every call, so each sync gets its own snapshot table.
            return !fullSync && cacheTable.Sync_Version != null ? Guid.NewGuid() : (Guid?)null;
        }

        /// <summary>
        /// A full sync of a table with a join context selects its keys through that join; the command is then complete
        /// and true comes back. False lets the caller build the change-tracking query.
        /// </summary>
        public static bool GenerateSqlCommandText(ICacheTable cacheTable, IDBContext context, bool fullSync, string database, string tableAlias,
            bool hasLastModifiedDateColumn, List<string> primaryKeyColumns, SqlCommand command, Dictionary<string, List<object>> parentObjects)
        {
            ClientCacheManager.CacheTable details = Details(cacheTable);
            // Change syncs, tables without details and tables without a join context all leave the
            // command untouched.
            if (!fullSync || details == null || !details.HasJoinContext)
            {
                return false;
            }
            var sb = new StringBuilder();
            // Only the first primary key column is selected and ordered on, and the join context
            // text is inserted as it stands after the FROM.
            sb.AppendFormat("SELECT DISTINCT {0}.[{1}]\r\nFROM [{2}]..[{3}] AS {0} WITH(NOLOCK)\r\n{4}\r\n", tableAlias, Escape(primaryKeyColumns[0]), database,
                Escape(cacheTable.TableName), details.JoinContext);
            sb.AppendFormat("ORDER BY {0}.[{1}]\r\n", tableAlias, Escape(primaryKeyColumns[0]));
            command.CommandText = sb.ToString();
            return true;
        }

        /// <summary>Creates the temp table of changed keys (and the change snapshot when sqlChangeTrackingID is valid).</summary>
        public static StringBuilder AddCreateTempTable(ICacheTable cacheTable, SqlCommand command, string database, bool fullSync, bool hasLastModifiedDateColumn,
            List<string> primaryKeyColumns, Guid? sqlChangeTrackingID, string tempTableName, string keySqlType)
        {
            var sb = new StringBuilder();
            // Only the first primary key column goes into the temp table.
            string key = Escape(primaryKeyColumns[0]);
            // Any existing temp table with this name is dropped first, so the script can run again
            // in the same connection; a null tempTableName gives the default #repl_ name.
            sb.AppendFormat("IF OBJECT_ID('tempdb..{0}') IS NOT NULL DROP TABLE {0}\r\nCREATE TABLE {0}(", tempTableName ?? FormatTempTableName(cacheTable));
            if (!fullSync)
            {
                // Change syncs also keep the change tracking columns, and their key includes the
                // operation, so a key can be held once for each operation.
                sb.Append("[SYS_CHANGE_OPERATION] nchar(1) COLLATE SQL_Latin1_General_CP1_CI_AS NOT NULL, [SYS_CHANGE_CONTEXT] varbinary(128) NULL, [SYS_CHANGE_VERSION] bigint NULL, ");
            }
            if (hasLastModifiedDateColumn)
            {
                sb.Append("[LastModifiedDate] datetime NULL, ");
            }
            // keySqlType, when given, replaces the type derived from the entity map.
            sb.AppendFormat("[{0}] {1} NOT NULL, PRIMARY KEY ([{0}]{2}))\r\n", key, keySqlType ?? SqlTypeName(cacheTable.TableName, primaryKeyColumns[0]),
                fullSync ? string.Empty : ", [SYS_CHANGE_OPERATION]");
            // The snapshot copies every change since @Last_Sync_Version; that parameter is not
            // added here, so it must be in the command before it runs, for example through
            // AddLastSyncVersionParam.
            if (IsGuidValid(sqlChangeTrackingID))
            {
                sb.AppendFormat("SELECT * INTO [{0}] FROM CHANGETABLE(CHANGES [{1}]..[{2}], @Last_Sync_Version) AS {3}\r\n",
                    FormatTempSqlChangeTrackingTableName(cacheTable, sqlChangeTrackingID), database, Escape(cacheTable.TableName), ChangeAlias);
            }
            return sb;
        }

        public static void AddLastSyncVersionParam(ICacheTable cacheTable, SqlCommand command, List<string> selectInfos)
        {
            // The Contains check lets several passes share one parameter without adding it twice.
            if (!command.Parameters.Contains("@Last_Sync_Version"))
            {
                AddParameter(command, selectInfos, "@Last_Sync_Version", SqlDbType.BigInt, cacheTable.Last_Sync_Version);
            }
        }

        /// <summary>The upper bound of the change versions read.</summary>
        public static string AddSyncVersionFilter(ICacheTable cacheTable, SqlCommand command, string tce, List<string> selectInfos)
        {
            if (!command.Parameters.Contains("@Sync_Version"))
            {
                AddParameter(command, selectInfos, "@Sync_Version", SqlDbType.BigInt, cacheTable.Sync_Version);
            }
            // tce is the alias of the change table in the query that receives this text.
            return string.Format("{0}.[SYS_CHANGE_VERSION] <= @Sync_Version\r\n", tce);
        }

        /// <summary>Leaves out the changes made under one of the table's excluded change contexts.</summary>
        public static string BuildChangeContextFilter(ICacheTable cacheTable, SqlCommand command, List<string> selectInfos)
        {
            ClientCacheManager.CacheTable details = Details(cacheTable);
            if (details == null || !details.HasChangeContextToExclude)
            {
                return string.Empty;
            }
            var names = new List<string>();
            foreach (string changeContext in details.ChangeContextToExclude)
            {
                // Parameter names are numbered by position: three contexts give @ChangeContext0,
                // @ChangeContext1 and @ChangeContext2.
                string name = "@ChangeContext" + names.Count;
                names.Add(name);
                if (!command.Parameters.Contains(name))
                {
                    // Each context name is sent as its ASCII bytes, so it can be compared with the
                    // varbinary SYS_CHANGE_CONTEXT.
                    AddParameter(command, selectInfos, name, SqlDbType.VarBinary, Encoding.ASCII.GetBytes(changeContext));
                }
            }
            // Changes with no context always pass this filter.
            return string.Format("({0}.[SYS_CHANGE_CONTEXT] IS NULL OR {0}.[SYS_CHANGE_CONTEXT] NOT IN ({1}))\r\n", ChangeAlias, string.Join(", ", names));
        }

        /// <summary>For a full sync after an earlier one: only rows changed since the last sync date.</summary>
        public static string AddLastSyncDateFilter(ICacheTable cacheTable, string tableAlias, bool hasLastModifiedDateColumn, SqlCommand command, List<string> selectInfos)
        {
            ClientCacheManager.CacheTable details = Details(cacheTable);
            // Without a LastModifiedDate column or a recorded last sync date, nothing is filtered
            // and no parameter is added.
            if (!hasLastModifiedDateColumn || details == null || !details.LastSyncDate.HasValue)
            {
                return string.Empty;
            }
            AddParameter(command, selectInfos, "@LastSyncDate", SqlDbType.DateTime, details.LastSyncDate.Value);
            // The comparison is inclusive, so rows changed exactly at the last sync date are read
            // again.
            return string.Format("{0}.[LastModifiedDate] >= @LastSyncDate\r\n", tableAlias);
        }

        /// <summary>Leaves out the rows whose ExcludeRowIfValueSet columns hold a value.</summary>
        public static void AddExcludeRowFilter(StringBuilder sb, ICacheTable cacheTable, string tableAlias, ref bool first)
        {
            XmlElement table = TableElement(cacheTable.TableName);
            if (table == null)
            {
                return;
            }
            foreach (XmlElement exclude in table.GetElementsByTagName(ReplicationConstants._ExcludeRowIfValueSetElementTag))
            {
                // Child elements name their columns through the table name attribute; an
                // ExcludeRowIfValueSet element with no children uses its own column name attribute
                // instead, and empty names are skipped.
                foreach (string column in exclude.ChildNodes.OfType<XmlElement>().Select(c => c.GetAttribute(ReplicationConstants._tableNameAttributeTag))
                    .DefaultIfEmpty(exclude.GetAttribute(ReplicationConstants._columnNameAttributeTag)).Where(c => !string.IsNullOrEmpty(c)))
                {
                    AddWhereOrAnd(sb, ref first, false);
                    // Each column adds its own condition with AND, so a row is kept only when all
                    // the listed columns are null.
                    sb.AppendFormat("{0}.[{1}] IS NULL\r\n", tableAlias, Escape(column));
                }
            }
        }

        public static void AddOptimizeFor(StringBuilder sb, SqlQueryOptimize? option, List<string> selectInfos)
        {
            // A null option, or any other value, adds no hint.
            if (option == SqlQueryOptimize.Recompile)
            {
                sb.Append("OPTION (RECOMPILE)\r\n");
            }
            else if (option == SqlQueryOptimize.ForceOrder)
            {
                sb.Append("OPTION (FORCE ORDER)\r\n");
            }
        }

        /// <summary>Adds the deleted keys of the change window to the temp table.</summary>
        public static void BuildRetrieveDeleteRow(StringBuilder sb, SqlCommand command, string database, ICacheTable cacheTable, string tableAlias, string tce,
            bool fullSync, List<string> primaryKeyColumns, List<string> selectInfos, Guid? sqlChangeTrackingID, ref bool first)
        {
            string key = Escape(primaryKeyColumns[0]);
            // Deleted keys go into the default #repl_ temp table together with their operation,
            // context and version.
            sb.AppendFormat("\r\nINSERT {0}([SYS_CHANGE_OPERATION], [SYS_CHANGE_CONTEXT], [SYS_CHANGE_VERSION], [{1}])\r\nSELECT DISTINCT {2}.[SYS_CHANGE_OPERATION], {2}.[SYS_CHANGE_CONTEXT], {2}.[SYS_CHANGE_VERSION], {2}.[{1}]\r\nFROM ",
                FormatTempTableName(cacheTable), key, tce);
            // With a snapshot, the delete pass reads the same frozen changes; without one, it
            // reads CHANGETABLE directly and adds @Last_Sync_Version itself.
            if (IsGuidValid(sqlChangeTrackingID))
            {
                sb.AppendFormat("[{0}] AS {1}\r\n", FormatTempSqlChangeTrackingTableName(cacheTable, sqlChangeTrackingID), tce);
            }
            else
            {
                sb.AppendFormat("CHANGETABLE(CHANGES [{0}]..[{1}], @Last_Sync_Version) AS {2}\r\n", database, Escape(cacheTable.TableName), tce);
                AddLastSyncVersionParam(cacheTable, command, selectInfos);
            }
            // first must say whether this statement already has a WHERE; if it starts as true, the
            // D condition opens the WHERE clause.
            AddWhereOrAnd(sb, ref first, false);
            sb.AppendFormat("{0}.[SYS_CHANGE_OPERATION] = 'D'\r\n", tce);
            // The upper version bound applies only when Sync_Version is set.
            if (cacheTable.Sync_Version != null)
            {
                AddWhereOrAnd(sb, ref first, false);
                sb.Append(AddSyncVersionFilter(cacheTable, command, tce, selectInfos));
            }
            string changeContext = BuildChangeContextFilter(cacheTable, command, selectInfos);
            if (!string.IsNullOrEmpty(changeContext))
            {
                AddWhereOrAnd(sb, ref first, false);
                sb.Append(changeContext);
            }
            AddOptimizeFor(sb, cacheTable.QueryOptimizeOption, selectInfos);
        }

        /// <summary>
        /// Ends the key query: a full sync resumes after the last copied key, and every read comes back in a fixed
        /// order (change version, then key) so the paging can resume.
        /// </summary>
        public static void AddLastCopiedObjectFilter(StringBuilder sb, ICacheTable cacheTable, SqlCommand command, bool fullSync, string tableAlias,
            bool hasLastModifiedDateColumn, List<string> primaryKeyColumns)
        {
            string key = tableAlias + "[" + Escape(primaryKeyColumns[0]) + "]";
            ClientCacheManager.CacheTable details = Details(cacheTable);
            object lastCopied = details?.LastCopiedObject;
            // GuidFirstObject marks a sync that hasn't copied anything yet, so the read starts
            // from the first key; any other last key resumes the read after that key.
            if (fullSync && lastCopied != null && !ReplicationConstants.GuidFirstObject.Equals(lastCopied))
            {
                sb.AppendFormat("WHERE {0} > @LastCopiedObject\r\n", key);
                // AddWithValue takes the parameter type from the key's runtime type.
                command.Parameters.AddWithValue("@LastCopiedObject", lastCopied);
            }
            // Change syncs order by version first, so keys come in change order; full syncs order
            // by key alone.
            sb.AppendFormat("ORDER BY {0}{1}\r\n", fullSync ? string.Empty : "[SYS_CHANGE_VERSION], ", key);
        }

        /// <summary>
        /// The query that reads the full rows of the keys a batch XML (parameter @&lt;table&gt;_XML, one
        /// &lt;o k=".." l="1"/&gt; per key, l set where the content is over its size limit) names. False when there
        /// are no keys.
        /// </summary>
        public static bool BuildSelectList(string database, TableSelectInfo tableSelectInfo, bool fullSync, out string commandText)
        {
            commandText = null;
            // With no keys there is no query, and commandText stays null.
            if (tableSelectInfo.ColumnSelectInfos == null || tableSelectInfo.ColumnSelectInfos.Count == 0)
            {
                return false;
            }
            string table = tableSelectInfo.TableName;
            string key = GetPrimaryKeyColumns(table)[0];
            // For keys marked l=1, the attachment content column comes back as NULL, so oversized
            // content is not read in that batch; every other column comes back as it is.
            IEnumerable<string> columns = GetColumns(table).Select(c => c == ReplicationConstants._attachmentContent
                ? string.Format("CASE WHEN x.o.value('@l', 'bit') = 1 THEN NULL ELSE t.[{0}] END AS [{0}]", Escape(c))
                : string.Format("t.[{0}]", Escape(c)));
            // Each o element's k attribute is read as the key's SQL type to match rows; the XML
            // parameter name uses the table name unescaped, while the table in FROM is escaped.
            commandText = string.Format("SELECT {0}\r\nFROM [{1}]..[{2}] AS t WITH(NOLOCK)\r\n\tINNER JOIN @{3}_XML.nodes('/r/o') AS x(o) ON t.[{4}] = x.o.value('@k', '{5}')",
                string.Join(", ", columns), database, Escape(table), table, Escape(key), SqlTypeName(table, key));
            return true;
        }

        /// <summary>The next batch (at most maxRows keys from index on) as the XML BuildSelectList reads; false when all are done.</summary>
        public static bool BuildObjectXML(TableSelectInfo tableSelectInfo, int maxRows, List<string> primaryKeyColumns, ref int index, out string xmlString)
        {
            xmlString = null;
            // A maxRows of zero or less still takes one key, so every call that returns true moves
            // forward.
            List<KeyValuePair<object, bool>> batch = tableSelectInfo.ColumnSelectInfos.Skip(index).Take(Math.Max(1, maxRows)).ToList();
            if (batch.Count == 0)
            {
                return false;
            }
            // index moves past this batch, so the next call starts where this one ended: 250 keys
            // with maxRows 100 give batches of 100, 100 and 50, then false.
            index += batch.Count;
            var sb = new StringBuilder("<r>");
            // Fragment conformance lets the writer add elements after the <r> start tag already in
            // the builder.
            using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
            {
                foreach (KeyValuePair<object, bool> item in batch)
                {
                    writer.WriteStartElement("o");
                    // Keys are written as invariant-culture text, and the writer escapes them for
                    // the attribute.
                    writer.WriteAttributeString("k", Convert.ToString(item.Key, CultureInfo.InvariantCulture));
                    if (item.Value)
                    {
                        writer.WriteAttributeString("l", "1");
                    }
                    writer.WriteEndElement();
                }
            }
            // The closing tag is appended after the writer is disposed, by which time its output
            // has been flushed into the builder.
            xmlString = sb.Append("</r>").ToString();
            return true;
        }

        #endregion
    }
}
