using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Xml;
using System.Globalization;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.FrameworkBO.Replication;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// Replication helpers of one database (one instance per database, shared by the process), and the static
    /// helpers replication uses for exceptions, flags and logging.
    /// </summary>
    public class PRMReplicationUtil
    {
        private static readonly ConcurrentDictionary<string, PRMReplicationUtil> _instances = new ConcurrentDictionary<string, PRMReplicationUtil>(StringComparer.OrdinalIgnoreCase);

        protected PRMReplicationUtil(IDBContext dbContext)
        {
            DBContext = dbContext;
        }

        /// <summary>The database these helpers work on.</summary>
        public IDBContext DBContext { get; }

        private DateTime? _firstInstallDate;

        /// <summary>
        /// When the database was first installed (the Replication.FirstInstallDate setting): the sync date of a
        /// table never synchronised; 1980-01-01 when none is recorded.
        /// </summary>
        public DateTime FirstInstallDate
        {
            get
            {
                if (!_firstInstallDate.HasValue)
                {
                    using (ObjectContext oc = DBContext.GetObjectContext(GetType().ToString(), true))
                    {
                        ReplicationSettings setting = new ReplicationSettingsFactory(oc).FindFirst("Name = {0}", "Replication.FirstInstallDate");
                        DateTime recorded;
                        _firstInstallDate = setting != null && DateTime.TryParse(setting.XMLValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out recorded)
                            ? recorded : DateTime.Parse(ReplicationConstants._FirstInstallDate, CultureInfo.InvariantCulture);
                    }
                }
                return _firstInstallDate.Value;
            }
        }

        public static PRMReplicationUtil Instance(IDBContext dbContext)
        {
            return _instances.GetOrAdd(dbContext.DBContextString, k => new PRMReplicationUtil(dbContext));
        }

        /// <summary>The helpers of the pair's local (cache server) database.</summary>
        public static PRMReplicationUtil Instance(PRMServerPairContext servers)
        {
            return Instance(servers.CacheServer.PrmDatabase);
        }

        /// <summary>The helpers of the database the connection is open on.</summary>
        public static PRMReplicationUtil Instance(SqlConnection connection)
        {
            return Instance(new DBContext(connection.DataSource, connection.Database));
        }

        /// <summary>Whether the database is a root server's (a master's): no cache database this server replicates.</summary>
        public bool IsRootServer(IDBContext dbContext)
        {
            DBContext database = dbContext as DBContext;
            return database == null || !database.IsReplicatedDB();
        }

        /// <summary>
        /// The row's last change as replication sees it: the latest of LastModifiedDate, LastModifiedAtLastSync and
        /// LastReplicationDate (ReplicationConstants.MaxChangeDate in SQL); DateTime.MinValue when it has none.
        /// </summary>
        public static DateTime GetMaxModifiedDate(DataRow row)
        {
            DateTime max = DateTime.MinValue;
            foreach (string column in new[] { ReplicationConstants.LastModifiedDate, ReplicationConstants.LastModifiedAtLastSync, "LastReplicationDate" })
            {
                if (row.Table.Columns.Contains(column) && row[column] is DateTime && (DateTime)row[column] > max)
                {
                    max = (DateTime)row[column];
                }
            }
            return max;
        }

        /// <summary>
        /// Logs a replication failure (upload or download) and puts its message into status; a fatal failure (out
        /// of memory, aborted thread, ...) also switches the scheduler to terminate.
        /// </summary>
        public static void LogReplicationException(bool isUpload, Exception exception, ref string status, ref ReplicationSchedulerState state, ILog logger)
        {
            status = (isUpload ? "Upload failed: " : "Download failed: ") + exception.Message;
            if (ReplicationExceptionUtil.IsFatalException(exception))
            {
                state = ReplicationSchedulerState.terminate;
            }
            logger.Error(status, exception);
        }

        /// <summary>The helpers of the database the object context's data store reads.</summary>
        public static PRMReplicationUtil Instance(ObjectContext context)
        {
            return Instance(new DBContext(context.DbDataStore.DatabaseServer, context.DbDataStore.Database));
        }

        /// <summary>The tables whose rows must carry an external id, with the column that holds it (EnsureExternalID in the rule config).</summary>
        public Dictionary<string, string> TablesThatMustHaveExternalIds
        {
            get
            {
                XmlDocument config = ReplicationRuleConfig.GetReplicationRuleConfig(DBContext, false);
                return config.SelectNodes(ReplicationConstants._selectEnsureExternalID_XPATH).OfType<XmlElement>()
                    .ToDictionary(e => e.GetAttribute(ReplicationConstants._tableNameAttributeTag), e => e.GetAttribute(ReplicationConstants._ensureExternalIDAttributeTag), StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// The table's place in the replication order (its Sequence; for a reference, its table's); the root table's -1
        /// when it has none.
        /// </summary>
        public static int GetTableSequence(XmlElement tableElement)
        {
            XmlElement table = tableElement;
            while (table != null && table.Name != "table" && table.ParentNode is XmlElement)
            {
                table = (XmlElement)table.ParentNode;
            }
            int sequence;
            return int.TryParse((table ?? tableElement).GetAttribute(ReplicationConstants._sequenceAttributeTag), out sequence) ? sequence : ReplicationConstants._rootTableSequence;
        }

        private IReplicationDBInfo _dbInfo;

        /// <summary>The schema and rules replication walks for this database (entity maps and the rule config).</summary>
        public IReplicationDBInfo DBInfo
        {
            get { return _dbInfo ?? (_dbInfo = new ReplicationDBInfo(DBContext)); }
        }

        /// <summary>
        /// The admin tables configured for the cache machine (the Replication.AdminTables setting of the machine:
        /// &lt;tables&gt;&lt;table name=".." Sequence=".."/&gt;&lt;/tables&gt;), with their sequence; empty when none are configured.
        /// </summary>
        public Dictionary<string, int> AdminTables(IDBContext dbContext, Guid cacheMachineUid)
        {
            var tables = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            using (ObjectContext oc = dbContext.GetObjectContext(GetType().ToString(), true))
            {
                ReplicationSettings setting = new ReplicationSettingsFactory(oc).FindFirst("Name = {0} and GuidValue = {1}", "Replication.AdminTables", cacheMachineUid);
                if (setting == null || string.IsNullOrEmpty(setting.XMLValue))
                {
                    return tables;
                }
                XmlDocument document = new XmlDocument();
                document.LoadXml(setting.XMLValue);
                foreach (XmlElement table in document.SelectNodes(ReplicationConstants._selectTable_XPATH))
                {
                    tables[table.GetAttribute(ReplicationConstants._tableNameAttributeTag)] = GetTableSequence(table);
                }
            }
            return tables;
        }

        /// <summary>Whether the table is an admin table of the cache machine (configured, else flagged EMRAdminTable in the rules).</summary>
        private bool IsAdminTable(string tableName, IDBContext dbContext, Guid cacheMachineUid)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                return false;
            }
            Dictionary<string, int> adminTables = AdminTables(dbContext, cacheMachineUid);
            if (adminTables.Count > 0)
            {
                return adminTables.ContainsKey(tableName);
            }
            XmlElement table = DBInfo.RuleConfigDocument.SelectSingleNode(string.Format(ReplicationConstants._selectTableByName_XPATH, tableName)) as XmlElement;
            return table != null && ToBool(table.GetAttribute(ReplicationConstants._EMRAdminTableAttributeTag));
        }

        /// <summary>
        /// Whether replication follows the relation from parentTableName to tableName: only to a replicable table the
        /// parent's rule doesn't list in ToAvoid; going back to the rows that point at a row (backwardsTo: from the
        /// parent; backwardsFrom: from tableName) stops at admin tables, whose dependents aren't the object's.
        /// </summary>
        public bool ShouldFollow(string parentTableName, string tableName, bool backwardsTo, bool backwardsFrom, IDBContext dbContext, Guid cacheMachineUid)
        {
            if (!IsTableReplicable(tableName))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(parentTableName))
            {
                XmlElement parent = DBInfo.RuleConfigDocument.SelectSingleNode(string.Format(ReplicationConstants._selectTableByName_XPATH, parentTableName)) as XmlElement;
                if (parent != null && parent.GetAttribute(ReplicationConstants._toAvoidAttributeTag).Split(',').Any(t => t.Trim().Equals(tableName, StringComparison.OrdinalIgnoreCase)))
                {
                    return false;
                }
            }
            if (backwardsTo && IsAdminTable(parentTableName, dbContext, cacheMachineUid))
            {
                return false;
            }
            return !(backwardsFrom && IsAdminTable(tableName, dbContext, cacheMachineUid));
        }

        public bool ShouldFollow(string parentTableName, string tableName, bool backwardsTo, bool backwardsFrom, SqlConnection connection, Guid cacheMachineUid)
        {
            return ShouldFollow(parentTableName, tableName, backwardsTo, backwardsFrom, new DBContext(connection.DataSource, connection.Database), cacheMachineUid);
        }

        /// <summary>
        /// Writes "SELECT columns FROM [database]..[table] " for the table (keys only when asked) on the connection's
        /// database, read without locks when noLock; the caller appends the WHERE clause. A cache client reads its
        /// own copy, so the table's cache-client filter isn't applied here.
        /// </summary>
        public void BuildSelectStatement(SqlConnection connection, string table, ref StringBuilder sql, bool isCacheClient, Guid cacheClientUid, bool noLock, bool keysOnly)
        {
            sql.AppendFormat("SELECT {0}\r\nFROM [{1}]..[{2}]{3}\r\n", DBInfo.GetColumnsForSelectStatement(table, keysOnly),
                ReplicationConfigUtil.GetDBForTable(connection.Database, table), table, noLock ? " WITH (NOLOCK)" : string.Empty);
        }

        /// <summary>
        /// Puts a replication message into the context (a Message with the text as header and the details as its
        /// XML, assigned to the user or group when one is given); the caller saves it.
        /// </summary>
        public void SendReplicationMessage(ObjectContext context, string message, string details, Guid assignedToUid)
        {
            Message replicationMessage = context.CreateObject<Message>();
            replicationMessage.Header = message;
            replicationMessage.MessageXML = details;
            replicationMessage.CreatedDate = DateTime.Now;
            replicationMessage.CreatedDateTime = DateTime.Now;
            if (assignedToUid != Guid.Empty)
            {
                replicationMessage.AddAssignedToUserOrGroup(assignedToUid);
            }
        }

        /// <summary>Whether the rule config lists the table and doesn't mark it NeverReplicate.</summary>
        public bool IsTableReplicable(string tableName)
        {
            XmlElement table = ReplicationRuleConfig.GetReplicationRuleConfig(DBContext, false).SelectNodes("tables/table").OfType<XmlElement>()
                .FirstOrDefault(e => string.Equals(e.GetAttribute(ReplicationConstants._tableNameAttributeTag), tableName, StringComparison.OrdinalIgnoreCase));
            return table != null && !ToBool(table.GetAttribute(ReplicationConstants._neverReplicateAttributeTag));
        }

        /// <summary>The cache machine registered for the machine name; Guid.Empty when there is none.</summary>
        public Guid GetMachineUid(string machineName, DBContext dbContext)
        {
            using (ReplicationUtilities utilities = new ReplicationUtilities())
            {
                return utilities.GetCacheMachineUid(dbContext, machineName, null);
            }
        }

        public Guid GetMachineUid(string machineName, ObjectContext context)
        {
            return GetMachineUid(machineName, new DBContext(context.DbDataStore.DatabaseServer, context.DbDataStore.Database));
        }

        /// <summary>The cache machine's row (ViewListCacheMachine), in a context of its own; null when there is none.</summary>
        public ViewListCacheMachine GetCacheMachine(DBContext dbContext, Guid cacheMachineUid)
        {
            return new ViewListCacheMachineFactory(dbContext.GetObjectContext(GetType().ToString())).FindFirst("CacheMachineUid = {0}", cacheMachineUid);
        }

        /// <summary>The practice's settings row, in a context of its own.</summary>
        public PracticeSettings GetPracticeSettings(DBContext dbContext)
        {
            return new PracticeSettingsFactory(dbContext.GetObjectContext(GetType().ToString())).FindAllObjects().Cast<PracticeSettings>().FirstOrDefault();
        }

        /// <summary>Whether the exception, or one of its inner exceptions, is of the given type.</summary>
        public static bool IsExceptionOfType(Exception exception, Type type)
        {
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                if (type.IsInstanceOfType(e))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>A rule flag: "true"/"1" (any case) is true, anything else false.</summary>
        public static bool ToBool(string value)
        {
            return value != null && (value.Trim().Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase) || value.Trim() == "1");
        }

        /// <summary>The replication logger of the pair's cache server ("Replication.&lt;server&gt;").</summary>
        public static ILog GetLogger(PRMServerPairContext servers)
        {
            return LogManager.GetLogger("Replication." + servers.CacheServer.Server);
        }
    }
}
