/*
 * Answers schema questions for the replication engine from two sources. Table, column, key and
 * relation facts come from the shared entity map factory. Per-table rules (select-by column,
 * transfer direction, content limits, forced relations, upcasts) come from the rule config XML,
 * which RuleConfigDocument fetches through ReplicationRuleConfig on every access. Rule lookups
 * match table names ignoring case, but compare column and referenced names exactly. The
 * list-filling methods append to lists the caller supplies and keep them aligned by index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Util;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// The schema replication walks: tables, columns, keys and foreign keys come from the data model's entity maps
    /// (the columns and relations each entity declares); flags, filters, content limits and forced relations come
    /// from the replication rule config (ReplicationRuleConfig) of the database.
    /// </summary>
    public class ReplicationDBInfo : IReplicationDBInfo
    {
        private readonly IDBContext _dbContext;

        public ReplicationDBInfo(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Looks the map up in the process-wide factory; TableExists treats a NeoException from
        /// this lookup as an unknown table.
        /// </summary>
        private static IEntityMap Map(string table)
        {
            return DefaultEntityMapFactory.SharedInstance.GetMap(table);
        }

        /// <summary>
        /// Registers all entity maps with the factory once per process; Lazy's default mode lets
        /// only one thread run the registration.
        /// </summary>
        private static readonly Lazy<bool> _mapsRegistered = new Lazy<bool>(() =>
        {
            DefaultEntityMapFactory.Register();
            return true;
        });

        /// <summary>Every entity map of the data model (all entity classes are mapped on first use).</summary>
        private static IEnumerable<IEntityMap> AllMaps()
        {
            // Reading Value forces the one-time registration before the maps are listed, and
            // GetHashCode only turns the read into a statement. Views are left out, so only table
            // maps are searched.
            _mapsRegistered.Value.GetHashCode();
            return DefaultEntityMapFactory.SharedInstance.GetAllMaps().Where(m => !m.IsView);
        }

        /// <summary>The foreign keys the table's entity declares (its to-one relations): column, parent table, parent key.</summary>
        private static IEnumerable<Tuple<string, string, string>> ForeignKeys(IEntityMap map)
        {
            // Each to-one relation becomes (foreign key column, parent table, parent primary key
            // column), and relations without info are skipped. Distinct merges relations that
            // share column and parent: two relations over the same column to the same table yield
            // one tuple.
            return map.Relations.Select(map.GetRelationInfo).Where(r => r != null && r.Kind == RelationKind.ToOne)
                .Select(r => Tuple.Create(r.ForeignKeyColumn, r.RelatedMap.TableName, r.RelatedMap.PrimaryKeyColumn))
                .Distinct();
        }

        /// <summary>
        /// Appends to the three lists in step, so index i in each list describes the same foreign
        /// key. The lists aren't cleared first.
        /// </summary>
        public void GetForeignKeys(string table, List<string> fkColumns, List<string> pkTables, List<string> pkColumns)
        {
            foreach (var fk in ForeignKeys(Map(table)))
            {
                fkColumns.Add(fk.Item1);
                pkTables.Add(fk.Item2);
                pkColumns.Add(fk.Item3);
            }
        }

        public void GetForeignKeysToMe(string tableName, List<string> fkTables, List<string> fkColumns)
        {
            // Without the broken-relation check, every pointing column is reported, even one its
            // table no longer holds.
            GetForeignKeysToMe(tableName, fkTables, fkColumns, false);
        }

        /// <summary>
        /// The tables and columns that point at the table: the to-one relations other entities declare to it, and the
        /// to-many and inverse relations it declares itself.
        /// </summary>
        public void GetForeignKeysToMe(string tableName, List<string> fkTables, List<string> fkColumns, bool checkBrokenRelations)
        {
            IEntityMap me = Map(tableName);
            // Collects (referencing map, column) pairs from two directions: the to-one relations
            // of other maps whose parent is this table, and this table's own to-many and inverse
            // to-one relations, whose related map holds the column. A table and column found from
            // both sides is kept once. For example, Order.PatientUid, found as Order's to-one and
            // as Patient's to-many, gives one entry. The result is sorted by table, then column.
            var pointing = AllMaps().SelectMany(map => ForeignKeys(map).Where(f => string.Equals(f.Item2, tableName, StringComparison.OrdinalIgnoreCase))
                    .Select(f => Tuple.Create(map, f.Item1)))
                .Concat(me.Relations.Select(me.GetRelationInfo).Where(r => r != null && (r.Kind == RelationKind.ToMany || r.Kind == RelationKind.InverseToOne))
                    .Select(r => Tuple.Create(r.RelatedMap, r.ForeignKeyColumn)))
                .GroupBy(p => p.Item1.TableName + "." + p.Item2).Select(g => g.First())
                .OrderBy(p => p.Item1.TableName).ThenBy(p => p.Item2);
            foreach (var fk in pointing)
            {
                // A broken relation is one whose column the referencing table no longer holds.
                if (checkBrokenRelations && !fk.Item1.HasColumn(fk.Item2))
                {
                    continue;
                }
                // Both lists are appended to in step and never cleared.
                fkTables.Add(fk.Item1.TableName);
                fkColumns.Add(fk.Item2);
            }
        }

        public string[] GetPrimaryKey(string table) { return Map(table).PrimaryKeyColumns; }

        public string[] GetColumns(string table) { return Map(table).Columns; }

        public bool TableExists(string table)
        {
            try
            {
                // Any found map counts as existing. A NeoException from the lookup means false;
                // other exceptions still propagate.
                return Map(table) != null;
            }
            catch (NeoException)
            {
                return false;
            }
        }

        public void GetColumnInfo(string table, string column, out SqlDbType sqlType, out int size, out int precision, out int scale)
        {
            // Only the SQL type comes from the map; size, precision and scale below are fixed by
            // type, not read from the schema.
            sqlType = Map(table).GetPropertySqlType(column);
            // In ADO.NET a size of -1 means (max), so NVarChar, VarChar and VarBinary report -1
            // and every other type reports 0.
            size = sqlType == SqlDbType.NVarChar || sqlType == SqlDbType.VarChar || sqlType == SqlDbType.VarBinary ? -1 : 0;
            // Every Decimal column is described as decimal(18,4), whatever its declared precision.
            precision = sqlType == SqlDbType.Decimal ? 18 : 0;
            scale = sqlType == SqlDbType.Decimal ? 4 : 0;
        }

        public string GetColumnsForSelectStatement(string table, bool keysOnly)
        {
            return GetColumnsForSelectStatement(table, null, keysOnly);
        }

        public string GetColumnsForSelectStatement(string table, string sTablePrefix, bool keysOnly)
        {
            // A prefix gets a dot appended, so "t" becomes "t."; a null or empty prefix adds
            // nothing.
            string prefix = string.IsNullOrEmpty(sTablePrefix) ? string.Empty : sTablePrefix + ".";
            // Each name is bracketed and the names are joined with commas. For example, prefix "t"
            // with keys Uid and Version gives "t.[Uid], t.[Version]".
            return string.Join(", ", (keysOnly ? GetPrimaryKey(table) : GetColumns(table)).Select(c => prefix + "[" + c + "]"));
        }

        public List<string> GetSelfReferences(string table)
        {
            // Self-references are to-one relations whose parent is the same table, matched
            // ignoring case; only their foreign key column names are returned.
            return ForeignKeys(Map(table)).Where(f => string.Equals(f.Item2, table, StringComparison.OrdinalIgnoreCase)).Select(f => f.Item1).ToList();
        }

        /// <summary>The table element a rule element belongs to (itself, or the table above a reference).</summary>
        private static XmlElement OwningTable(XmlElement element)
        {
            // Walks up through the parents until it reaches a table element, so a reference nested
            // below a table resolves to that table.
            for (XmlNode node = element; node != null; node = node.ParentNode)
            {
                if (node.Name == "table")
                {
                    return (XmlElement)node;
                }
            }
            // With no table ancestor, the element itself is used, so its own attribute gets read.
            return element;
        }

        /// <summary>
        /// The table name comes from the owning table, while the three column and referenced
        /// getters below read the element passed in. For a nested reference, the values therefore
        /// come from two different elements.
        /// </summary>
        public string ReferencingTableName(XmlElement tableElement) { return OwningTable(tableElement).GetAttribute(ReplicationConstants._tableNameAttributeTag); }

        public string ReferencingColumnName(XmlElement tableElement) { return tableElement.GetAttribute(ReplicationConstants._localColumnNameAttributeTag); }

        public string ReferencedTableName(XmlElement tableElement) { return tableElement.GetAttribute(ReplicationConstants._foreignTableNameAttributeTag); }

        public string ReferencedColumnName(XmlElement tableElement) { return tableElement.GetAttribute(ReplicationConstants._foreignColumnNameAttributeTag); }

        /// <summary>
        /// Read from the owning table, like the referencing table name.
        /// </summary>
        public string EnsureExternalID(XmlElement tableElement) { return OwningTable(tableElement).GetAttribute(ReplicationConstants._ensureExternalIDAttributeTag); }

        public bool SelfReferencing(XmlElement tableElement)
        {
            // True when the element carries the self-referencing flag, or when its referencing and
            // referenced table names match ignoring case.
            return PRMReplicationUtil.ToBool(tableElement.GetAttribute(ReplicationConstants._selfReferencingAttributeTag))
                || string.Equals(ReferencingTableName(tableElement), ReferencedTableName(tableElement), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Goes through ReplicationRuleConfig on every access instead of being held in this object.
        /// </summary>
        public XmlDocument RuleConfigDocument { get { return ReplicationRuleConfig.GetReplicationRuleConfig(_dbContext, false); } }

        private IEnumerable<XmlElement> RuleTables
        {
            get { return RuleConfigDocument.SelectNodes(ReplicationConstants._selectTable_XPATH).OfType<XmlElement>(); }
        }

        private XmlElement RuleTable(string tableName)
        {
            // Returns the first table element with the name, or null when the table has no rule.
            return RuleTables.FirstOrDefault(e => string.Equals(e.GetAttribute(ReplicationConstants._tableNameAttributeTag), tableName, StringComparison.OrdinalIgnoreCase));
        }

        public void GetParentKeys(string tableName, out string[] fkColumns, out string[] pkTables, out string[] pkColumns)
        {
            // Returns the same foreign keys as GetForeignKeys, as aligned arrays instead of
            // appended lists.
            List<string> fks = new List<string>(), tables = new List<string>(), pks = new List<string>();
            GetForeignKeys(tableName, fks, tables, pks);
            fkColumns = fks.ToArray();
            pkTables = tables.ToArray();
            pkColumns = pks.ToArray();
        }

        public void GetSelectByColumn(string tableName, out string selectBy)
        {
            XmlElement table = RuleTable(tableName);
            // A table without a rule, or a rule without the attribute, gives an empty string.
            selectBy = table == null ? string.Empty : table.GetAttribute(ReplicationConstants._selectByAttributeTag);
        }

        /// <summary>The rule tables that are no EMR admin table.</summary>
        public List<string> NonAdminTables
        {
            get
            {
                // A table is left out only where ToBool returns true for its EMR admin attribute.
                return RuleTables.Where(e => !PRMReplicationUtil.ToBool(e.GetAttribute(ReplicationConstants._EMRAdminTableAttributeTag)))
                    .Select(e => e.GetAttribute(ReplicationConstants._tableNameAttributeTag)).ToList();
            }
        }

        /// <summary>The rules of the tables that have an entity class (those that can be replicated here).</summary>
        public XmlDocument ReplicatedTablesDocument
        {
            get
            {
                // Loads the config for this database before requesting the validated copy from the
                // same static holder.
                ReplicationRuleConfig.LoadReplicationConfig(_dbContext, false);
                return ReplicationRuleConfig.GetConfigXmlWithEntityMapValidation();
            }
        }

        public Dictionary<string, string> TransferDirections
        {
            get
            {
                // ToDictionary keys are case-sensitive, and two elements with the same table name
                // make it throw ArgumentException.
                return RuleConfigDocument.SelectNodes(ReplicationConstants._selectTransferDirection_XPATH).OfType<XmlElement>()
                    .ToDictionary(e => e.GetAttribute(ReplicationConstants._tableNameAttributeTag), e => e.GetAttribute(ReplicationConstants._transferDirectionAttributeTag));
            }
        }

        public bool GetUpcastToParentTable(string parentTableName, ref string referencingTableName, ref string referencingColumnName)
        {
            // The parent table name is formatted into the XPath template and only the first match
            // is used. The ref arguments stay unchanged when nothing matches.
            XmlElement reference = RuleConfigDocument.SelectSingleNode(string.Format(ReplicationConstants._selectUpcastToParentTableElementByReferencedTableName_XPATH, parentTableName)) as XmlElement;
            if (reference == null)
            {
                return false;
            }
            referencingTableName = ReferencingTableName(reference);
            referencingColumnName = ReferencingColumnName(reference);
            return true;
        }

        /// <summary>The LimitContentSize elements (local, foreignTable, foreign) of the rule tables, with their table.</summary>
        private IEnumerable<XmlElement> ContentLimits
        {
            // Flattens the limit elements of every rule table; each element's table is found later
            // by walking up through OwningTable.
            get { return RuleTables.SelectMany(t => t.SelectNodes(ReplicationConstants._limitContentSizeElementTag).OfType<XmlElement>()); }
        }

        public bool HasContentSizeLimit(string tableName)
        {
            return ContentLimits.Any(e => string.Equals(ReferencingTableName(e), tableName, StringComparison.OrdinalIgnoreCase));
        }

        public bool HasContentSizeLimit(string tableName, string columnName)
        {
            // The table match ignores case, but the column must match exactly.
            return ContentLimits.Any(e => string.Equals(ReferencingTableName(e), tableName, StringComparison.OrdinalIgnoreCase) && ReferencingColumnName(e) == columnName);
        }

        public bool HasContentSizeLimit(string referencingTableName, string referencingColumnName, string referencedTableName, string referencedColumnName)
        {
            // Only the referencing table name ignores case; the other three parts must match
            // exactly.
            return ContentLimits.Any(e => string.Equals(ReferencingTableName(e), referencingTableName, StringComparison.OrdinalIgnoreCase) && ReferencingColumnName(e) == referencingColumnName
                && ReferencedTableName(e) == referencedTableName && ReferencedColumnName(e) == referencedColumnName);
        }

        public bool HasContentSizeLimitByReferenced(string tableName, string columnName)
        {
            // Matches on the referenced side only, with both names compared exactly.
            return ContentLimits.Any(e => ReferencedTableName(e) == tableName && ReferencedColumnName(e) == columnName);
        }

        public AttachmentContentSizeLimit GetContentSizeLimit(string tableName, string columnName)
        {
            XmlElement table = RuleTable(tableName);
            // Returns null when the table has no rule or no limit on that column, so callers must
            // check for null.
            if (table == null || !HasContentSizeLimit(tableName, columnName))
            {
                return null;
            }
            // Builds one ForeignKeyInfo for each column under the named child element, each with
            // this table as the referencing table. The lists cover the whole table, not only
            // columnName.
            Func<string, List<ForeignKeyInfo>> read = tag => table.SelectNodes(tag + "/column").OfType<XmlElement>().Select(c => new ForeignKeyInfo
            {
                ReferencingTableName = tableName,
                ReferencingColumnName = c.GetAttribute(ReplicationConstants._tableNameAttributeTag),
                ReferencedTableName = c.GetAttribute(ReplicationConstants._foreignTableNameAttributeTag),
                ReferencedColumnName = c.GetAttribute(ReplicationConstants._foreignColumnNameAttributeTag)
            }).ToList();
            return new AttachmentContentSizeLimit
            {
                ReferencingTableName = tableName,
                ReferencingColumnName = columnName,
                SelectBys = read(ReplicationConstants._limitContentSizeSelectByElementTag),
                SelectByValueOfs = read(ReplicationConstants._limitContentSizeSelectByValueOfElementTag)
            };
        }

        public AttachmentContentSizeLimit GetContentSizeLimitByReferenced(string tableName, string columnName)
        {
            // Finds the first limit whose referenced table and column match, then rebuilds it from
            // its referencing side through GetContentSizeLimit.
            XmlElement limit = ContentLimits.FirstOrDefault(e => ReferencedTableName(e) == tableName && ReferencedColumnName(e) == columnName);
            return limit == null ? null : GetContentSizeLimit(ReferencingTableName(limit), ReferencingColumnName(limit));
        }

        public bool HasForcedRelationship(string referencingTableName, string referencingColumnName, string referencedTableName, string referencedColumnName)
        {
            XmlElement table = RuleTable(referencingTableName);
            // Looks only under the referencing table's own forced-relationship references, where
            // names compare exactly; a table without a rule gives false.
            return table != null && table.SelectNodes(ReplicationConstants._forcedRelationshipsElementTag + "/reference").OfType<XmlElement>()
                .Any(e => ReferencingColumnName(e) == referencingColumnName && ReferencedTableName(e) == referencedTableName && ReferencedColumnName(e) == referencedColumnName);
        }

        /// <summary>The join context of the replication (the Replication.JoinContext setting); an empty tables element without one.</summary>
        public XmlDocument ReplicationJoinContextXml
        {
            get
            {
                XmlDocument document = new XmlDocument();
                // A short-lived object context is opened only to read the setting, and it is
                // disposed before the document is returned.
                using (ObjectContext context = _dbContext.GetObjectContext(GetType().ToString(), true))
                {
                    ReplicationSettings setting = new ReplicationSettingsFactory(context).FindFirst("Name = {0}", "Replication.JoinContext");
                    // A missing setting or an empty XMLValue gives an empty tables root, so
                    // callers get a loaded document; malformed XML makes LoadXml throw.
                    document.LoadXml(string.IsNullOrEmpty(setting?.XMLValue) ? "<tables/>" : setting.XMLValue);
                }
                return document;
            }
        }

        public bool HasDownloadAttribute(string tableName) { return HasDirection(tableName, ReplicationConstants.TransferDirection_Download); }

        public bool HasUploadAttribute(string tableName) { return HasDirection(tableName, ReplicationConstants.TransferDirection_Upload); }

        private bool HasDirection(string tableName, string direction)
        {
            XmlElement table = RuleTable(tableName);
            // The direction attribute is a comma-separated list that is trimmed and compared
            // ignoring case, so an attribute holding both directions, separated by ", ", matches
            // either one. A table without a rule gives false.
            return table != null && table.GetAttribute(ReplicationConstants._transferDirectionAttributeTag).Split(',').Any(d => d.Trim().Equals(direction, StringComparison.OrdinalIgnoreCase));
        }
    }
}
