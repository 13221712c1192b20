/*
 * Keeps a local cache database, SQL Server Compact when no server name is given and SQL Server
 * otherwise, in step with tables on the application server, as directed by the replication rules
 * XML. InitializeClient compares the schema version stored in the cache with the server's version.
 * When the version is missing or stale, CreateDatabase rebuilds the cache: bookkeeping tables,
 * data tables, views and then indexes, which may be built on a background thread. Sync sends the
 * server each table's Last_Sync_Version over a WCF service, pulls change batches and applies them
 * through the Row methods, then records the new version. Entity map change events feed back into
 * Sync, and a sync that is already running queues further table names for a follow-up pass run
 * from its finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;
using System.Data;
using System.Data.Common;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Events;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Net;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Context;
using Neo.Core;
using Neo.Framework;
using Neo.Core.Util;
using Neo.Database;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.DB;
using cyviRix.Framework.Service;
using cyviRix.Framework.Xml;

namespace cyviRix.FrameworkBO.Replication
{
    using ApplicationServer = global::ApplicationServer;

    /// <summary>
    /// State is shared between the thread that runs Sync and the optional background threads
    /// started for CreateIndexes and MarkViewsAsCached. The indexWait event and the lock on
    /// tablesToCache are the points where these threads coordinate.
    /// </summary>
    public class CacheManager 
    {
        #region Variables
        /// <summary>
        /// Environment.TickCount taken when the last full sync finished. It starts at 0, so
        /// NeedsFullSync turns true once the tick count passes syncInterval and no sync is running.
        /// </summary>
        protected int lastFullSync;
        protected int syncInterval = 300000;        // 5 minutes
        protected bool required = true;

        protected PRMServerContext server;
        protected PrmSqlLib sqlLib;
        /// <summary>
        /// Table names asked for while a sync is running, waiting for the follow-up pass. The list
        /// itself is also the lock object that guards the check and set of inSync.
        /// </summary>
        protected List<string> tablesToCache;
        /// <summary>
        /// Server schema version, fetched once by HasSyncedAndVersionMatch and then reused.
        /// SetSyncVersion refuses to run while it is empty or while dbSequenceNumber is 0.
        /// </summary>
        protected string dbVersion;
        protected int dbSequenceNumber;
        /// <summary>
        /// Created signaled. CreateIndexes resets it for the duration of an index build and
        /// SetSyncVersion waits on it, so the sync version row is never written while indexes are
        /// still being built on another thread.
        /// </summary>
        protected System.Threading.ManualResetEvent indexWait;
        /// <summary>
        /// True once a full sync has completed. It is read back from the BoolValue column of the
        /// version row, and it decides how GetParentObjects resolves the UserProviderUid filter.
        /// </summary>
        protected bool finishedFirstSync = false;
        /// <summary>
        /// Set to true only inside the lock on tablesToCache, so two Sync calls cannot both
        /// proceed. A second caller only queues its names.
        /// </summary>
        protected bool inSync = false;
        /// <summary>
        /// Written through the Abort property and read after each batch in Sync. When set, it stops
        /// the batch loop, skips the completion step and stops the queued follow-up pass.
        /// </summary>
        protected bool abort = false;
        #endregion

        /// <summary>
        /// Wires up the configuration and the sync back end. No database work happens here: the
        /// cache file or database is only touched by later calls such as InitializeClient or
        /// CreateDatabase.
        /// </summary>
        public CacheManager(PRMServerContext server, string cacheSqlServer, string cacheDatabase)
        {
            this.server = server;
            // The replication rules XML loaded here is read by almost every method below through
            // ReplicationRuleConfig.XmlDocument.
            ReplicationRuleConfig.LoadReplicationConfig(server.PrmDatabase, false);
            // Any change to a cached entity map triggers a Sync for the affected tables, together
            // with the tables that depend on them for deletes.
            DefaultEntityMapFactory.CachedEntityMapChanged += new EventHandler<DefaultEntityMapFactory.CachedEntityMapEventArgs>(DefaultEntityMapFactory_CachedEntityMapChanged);
            tablesToCache = new List<string>();
            // An empty or null server name selects the compact engine with cacheDatabase as its
            // database. Otherwise the named SQL Server holds the cache database.
            if (string.IsNullOrEmpty(cacheSqlServer))
                sqlLib = new PrmSqlLibCe(cacheDatabase);
            else
                sqlLib = new PrmSqlLibSe(cacheSqlServer, cacheDatabase);
            // Starting in the signaled state keeps SetSyncVersion from blocking when no index
            // build has been started.
            indexWait = new System.Threading.ManualResetEvent(true);
        }

        /// <summary>
        /// Creates the two bookkeeping tables if they are missing. CacheTable holds one
        /// Last_Sync_Version per cached table; the default of -1 means never synced, which
        /// GetLastSyncCurrentVersion relies on. CacheParentObject holds the name and uid filter
        /// pairs that InitializeFilter adds and GetParentObjects reads.
        /// </summary>
        protected void CreateCacheTables(DbConnection connection, DbTransaction transaction)
        {
            if (!TableExists(connection, transaction, "CacheTable"))
            {
                OnStatusChanged("  Creating table [CacheTable]");
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("CREATE TABLE CacheTable ( ");
                sb.AppendLine("TableName NVARCHAR(255),");
                sb.AppendLine("Last_Sync_Version BIGINT DEFAULT(-1)");
                sb.AppendLine(")");
                using (DbCommand command = sqlLib.CreateCommand())
                {
                    command.Connection = connection;
                    command.CommandText = sb.ToString();
                    sqlLib.ExecuteNonQuery(command);
                }
            }
            if (!TableExists(connection, transaction, "CacheParentObject"))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("CREATE TABLE CacheParentObject ( ");
                sb.AppendLine("Name NVARCHAR(255),");
                sb.AppendLine("Uid UNIQUEIDENTIFIER");
                sb.AppendLine(")");
                using (DbCommand command = sqlLib.CreateCommand())
                {
                    command.Connection = connection;
                    command.CommandText = sb.ToString();
                    sqlLib.ExecuteNonQuery(command);
                }
            }

        }

        /// <summary>
        /// Creates every data table that the rules mark for caching, along with the tables they
        /// name as parents. Returns the names of the tables created on this call, so CreateIndexes
        /// only builds indexes on newly created tables.
        /// </summary>
        protected List<string> CreateAllTables()
        {
            OnStatusChanged("Creating Tables");
            using (DbConnection connection = sqlLib.CreateConnection())
            {
                List<string> tableNames = new List<string>();
                connection.Open();
                // The bookkeeping tables come first. Sync and InitializeFilter expect CacheTable
                // and CacheParentObject to exist.
                CreateCacheTables(connection, null);
                // XPath string comparison is case-sensitive, so only EMRAdminTable exactly equal
                // to 'True' or Required exactly equal to 'true' selects a table.
                XmlNodeList tables = ReplicationRuleConfig.XmlDocument.DocumentElement.SelectNodes("//tables/table[@EMRAdminTable='True' or @Required='true']");
                foreach (XmlElement element in tables)
                {
                    string tableName = element.GetAttribute("name");

                    // Tables rejected by IsCacheTable are skipped entirely, together with their
                    // parent tables.
                    if (IsCacheTable(element))
                    {
                        if (!TableExists(connection, null, tableName))
                        {
                            IEntityMap emapCache = ObjectContext.EntityMapFactory.GetMap(tableName);
                            OnStatusChanged("  Creating table [" + tableName + "]");
                            TableCreate(connection, null, emapCache);
                            // The entity map's TableName is recorded rather than the config name.
                            // This is the name the CREATE TABLE statement used, and it is the one
                            // later passed to the index query.
                            tableNames.Add(emapCache.TableName);
                        }
                        // A parent table is created even when it is not itself selected by the
                        // XPath query. This lets rows that reference it be cached as well.
                        foreach (XmlElement parentElement in element.SelectNodes("parent"))
                        {
                            tableName = GetReferenceTableName(parentElement);
                            if (string.IsNullOrEmpty(tableName))
                                throw new DeveloperException("There was no tableName specified in " + parentElement.OuterXml);
                            if (!TableExists(connection, null, tableName))
                            {
                                IEntityMap emapCache = ObjectContext.EntityMapFactory.GetMap(tableName);
                                TableCreate(connection, null, emapCache);
                                tableNames.Add(emapCache.TableName);
                            }
                        }
                    }
                }
                return tableNames;
            }
        }

        /// <summary>
        /// Takes object so it can serve as a ParameterizedThreadStart target. The argument must be
        /// the List&lt;string&gt; returned by CreateAllTables, or the cast throws.
        /// </summary>
        protected void CreateIndexes(object data)
        {
            try
            {
                // Resetting the event makes a concurrent SetSyncVersion wait until every index is
                // built. The finally block signals the event again even when index creation fails,
                // so a waiter is never left blocked.
                indexWait.Reset();
                OnStatusChanged("Creating Indexes");
                using (DbConnection indexConnection = sqlLib.CreateConnection())
                {
                    indexConnection.Open();

                    using (ObjectContext context = ObjectContextFactory.CreateDefaultObjectContext(server))
                    {
                        List<string> tableNames = (List<string>)data;

                        foreach (string tableName in tableNames)
                        {
                            OnStatusChanged("  Creating indexes on [" + tableName + "]");
                            // Index definitions come from the server through the GetTableIndex
                            // query, one table at a time.
                            IEntityObjectList<TableIndex> indexList = (IEntityObjectList<TableIndex>)context.FetchEntityList("GetTableIndex", true, "@tableName", tableName);
                            foreach (TableIndex index in indexList)
                                if (index.is_primary_key == false && index.ColumnCount <= 15 && !index.HasVarCharMaxIndex)
                                {
                                    OnStatusChanged("    Creating Index " + index.IndexName);
                                    using (DbCommand command = sqlLib.CreateCommand())
                                    {
                                        command.Connection = indexConnection;
                                        // When the index is not unique, the format yields "CREATE
                                        // INDEX" with two spaces, which is still valid SQL. The
                                        // column list is inserted exactly as TableIndex supplies
                                        // it.
                                        command.CommandText = string.Format("CREATE {0} INDEX {1} ON {2}({3})",
                                            index.is_unique ? "UNIQUE" : "", index.IndexName, tableName, index.Columns);
                                        command.ExecuteNonQuery();
                                    }
                                }
                        }
                    }
                }
            }
            finally
            {
                indexWait.Set();
            }
        }

        /// <summary>
        /// Runs only for the SQL Server back end; CreateDatabase calls it for PrmSqlLibSe alone.
        /// Each view returned by the server becomes a real view in the cache database, named in
        /// brackets, with a running position reported for progress.
        /// </summary>
        protected void CreateViews()
        {
            Dictionary<string, string> definitions = GetViewDefinitions();
            using (DbConnection connection = sqlLib.CreateConnection())
            {
                connection.Open();
                int progress = 0;
                foreach (string name in definitions.Keys)
                {
                    OnStatusChanged("  Creating the view for " + name, progress);
                    using (DbCommand command = sqlLib.CreateCommand())
                    {
                        command.Connection = connection;
                        command.CommandText = string.Format("CREATE VIEW [{0}] AS {1}", name, definitions[name]);
                        command.ExecuteNonQuery();
                    }
                    progress++;
                }
            }
        }

        /// <summary>
        /// On the compact engine, views are not created as database objects, so their SQL is stored
        /// on the entity maps through StoreViews. On SQL Server the views already exist from
        /// CreateViews, and each view's entity map is set to CacheType.None instead.
        /// </summary>
        protected void MarkViewsAsCached()
        {
            if (sqlLib is PrmSqlLibCe)
            {
                StoreViews();
                return;
            }
            Dictionary<string, string> definitions = GetViewDefinitions();
            int progress = 0;
            foreach (string name in definitions.Keys)
            {
                OnStatusChanged("  Marking the view definition for " + name, progress);
                IEntityMap emap = ObjectContext.EntityMapFactory.GetMap(name);
                emap.IsCached = EntityMap.CacheType.None;
                progress++;
            }
        }

        /// <summary>
        /// Attaches each view's SQL to its entity map as CachedViewQuery. Any exception for a view
        /// stops the loop and is rethrown as a DeveloperException that carries the view name and
        /// its SQL.
        /// </summary>
        protected void StoreViews()
        {
            bool testViewSql = false;
            Dictionary<string, string> definitions = GetViewDefinitions();
            int progress = 0;
            // The overload with a maximum lets listeners show progress against the total number of
            // views.
            OnStatusChanged("Storing the view definitions", 0, definitions.Keys.Count);
            foreach (string name in definitions.Keys)
            {
                try
                {
                    OnStatusChanged("  Storing the view definition for " + name, progress);
                    IEntityMap emap = ObjectContext.EntityMapFactory.GetMap(name);
                    emap.CachedViewQuery = definitions[name];
                    if (testViewSql)
                    {
                        OnStatusChanged("    Testing the view definition for " + name, progress);
                        using (DbConnection connection = sqlLib.CreateConnection())
                        {
                            connection.Open();
                            using (DbCommand command = sqlLib.CreateCommand())
                            {
                                command.Connection = connection;
                                command.CommandText = definitions[name];
                                command.ExecuteNonQuery();
                            }
                        }
                    }

                    progress++;
                }
                catch (Exception ex)
                {
                    throw new DeveloperException("The view " + name + " could not be executed: " + definitions[name], ex);
                }
            }
        }

        /// <summary>
        /// Gets the SQL definitions of the cached views
        /// </summary>
        /// <returns>Returns a Dictionary of view names and their SQL definitions</returns>
        protected Dictionary<string, string> GetViewDefinitions()
        {
            OnStatusChanged("Retrieving list of views");
            // View names are read from the rules XML, and the server supplies the SQL for each
            // one. The call passes the database name and this machine's name along with the names.
            XmlNodeList viewNodes = ReplicationRuleConfig.XmlDocument.DocumentElement.SelectNodes("//tables/view");
            string[] views = new string[viewNodes.Count];
            for (int i = 0; i < viewNodes.Count; i++)
                views[i] = ((XmlElement)viewNodes[i]).GetAttribute("name");
            OnStatusChanged("Retrieving view definitions from the server");
            Dictionary<string, string> definitions = WCFConnectionCache.Invoke<ApplicationServer.Interfaces.IClientCacheManager, Dictionary<string, string>>(delegate(ApplicationServer.Interfaces.IClientCacheManager service)
            {
                return service.GetViews(server.PrmDatabase, Environment.MachineName, views);
            }, server.GetURI);
            return definitions;
        }

        /// <summary>
        /// Resolves the table a parent element points at. A name attribute on the element wins;
        /// otherwise the foreignTable attribute of its reference child is used. For example,
        /// &lt;parent&gt;&lt;reference foreignTable="X"/&gt;&lt;/parent&gt; resolves to "X". If
        /// both are empty, a DeveloperException is thrown.
        /// </summary>
        protected string GetReferenceTableName(XmlElement element)
        {
            string tableName = element.GetAttribute("name");
            if (string.IsNullOrEmpty(tableName))
            {
                XmlElement reference = (XmlElement)element.SelectSingleNode("reference");
                tableName = reference.GetAttribute("foreignTable");
            }
            if (string.IsNullOrEmpty(tableName))
                throw new DeveloperException("The table name could not be found " + element.OuterXml);

            return tableName;
        }

        /// <summary>
        /// A table is cached unless one of these holds: NeverReplicate is true, TransferDirection
        /// is Upload or None, Suffix is non-empty, ToAvoid is true, or NeverCache is true. Missing
        /// boolean attributes default to false, so a bare table element counts as a cache table.
        /// </summary>
        protected bool IsCacheTable(XmlElement element)
        {
            if (XmlUtil.GetAttributeValue<bool>(element, "NeverReplicate", false))
                return false;
            if (element.GetAttribute("TransferDirection") == "Upload" || element.GetAttribute("TransferDirection") == "None")
                return false;
            if (string.IsNullOrEmpty(element.GetAttribute("Suffix")) == false)
                return false;
            if (XmlUtil.GetAttributeValue<bool>(element, "ToAvoid", false) == true)
                return false;
            if (XmlUtil.GetAttributeValue<bool>(element, "NeverCache", false) == true)
                return false;
            return true;
        }

        /// <summary>
        /// Builds the list of table descriptors sent to the server's Initialize call, each carrying
        /// its last sync version. It also returns, through filterNames, the distinct filter
        /// attribute names found, which Sync passes to GetParentObjects. A null tableNames means a
        /// full sync of every selected table.
        /// </summary>
        protected List<ApplicationServer.Interfaces.ICacheTable> GetCacheTables(DbConnection connection, string[] tableNames, out List<string> filterNames)
        {
            filterNames = new List<string>();
            System.Xml.XPath.XPathNodeIterator iterator;
            if (tableNames == null)
            {
                System.Xml.XPath.XPathNavigator navigator = ReplicationRuleConfig.XmlDocument.CreateNavigator();
                // Required tables are sorted ahead of the others, then by name. Sync relies on
                // this order to detect the point where all required tables are done.
                System.Xml.XPath.XPathExpression expression = navigator.Compile("//tables/table[@EMRAdminTable='True' or @Required='true']");
                expression.AddSort("@Required", new Framework.Xml.XmlBoolComparer(System.Xml.XPath.XmlSortOrder.Descending, false));
                expression.AddSort("@name", System.Xml.XPath.XmlSortOrder.Ascending, System.Xml.XPath.XmlCaseOrder.None, "", System.Xml.XPath.XmlDataType.Text);
                iterator = navigator.Select(expression);
            }
            else
            {
                // For named tables, the XPath matches the tables themselves plus any reference
                // node pointing at them. For {"A","B"} the expression is //tables/table[@name='A'
                // or @name='B']|//tables/table/parent/reference[@foreignTable='A' or
                // @foreignTable='B'], so child tables of a requested table are synced too.
                StringBuilder expressionTable = new StringBuilder();
                StringBuilder expressionEmbeded = new StringBuilder();
                expressionTable.Append("//tables/table[");
                expressionEmbeded.Append("//tables/table/parent/reference[");
                for (int i = 0; i < tableNames.Length; i++)
                {
                    if (i > 0)
                    {
                        expressionTable.Append(" or ");
                        expressionEmbeded.Append(" or ");
                    }
                    expressionTable.AppendFormat("@name='{0}'", tableNames[i]);
                    expressionEmbeded.AppendFormat("@foreignTable='{0}'", tableNames[i]);
                }
                expressionTable.Append("]");
                expressionEmbeded.Append("]");
                System.Xml.XPath.XPathNavigator navigator = ReplicationRuleConfig.XmlDocument.CreateNavigator();
                System.Xml.XPath.XPathExpression expression = navigator.Compile(expressionTable.ToString() + "|" + expressionEmbeded.ToString());
                expression.AddSort("@required", new Framework.Xml.XmlBoolComparer(System.Xml.XPath.XmlSortOrder.Descending, false));
                expression.AddSort("@name", System.Xml.XPath.XmlSortOrder.Ascending, System.Xml.XPath.XmlCaseOrder.None, "", System.Xml.XPath.XmlDataType.Text);
                iterator = navigator.Select(expression);
            }

            List<ApplicationServer.Interfaces.ICacheTable> cacheTables = new List<ApplicationServer.Interfaces.ICacheTable>();
            while (iterator.MoveNext())
            {
                XmlElement element = iterator.Current.UnderlyingObject as XmlElement;
                // A matched reference node is replaced by its grandparent table element, which is
                // the child table that references the requested table.
                if (element.Name == "reference")
                    element = (XmlElement)element.ParentNode.ParentNode;
                if (IsCacheTable(element))
                {
                    string tableName = element.GetAttribute("name");
                    if (string.IsNullOrEmpty(tableName))
                        tableName = element.GetAttribute("foreignTable");
                    if (string.IsNullOrEmpty(tableName))
                        throw new DeveloperException("The table name could not be read from " + element.OuterXml);
                    string filterName = null;
                    string filterValue = null;
                    // Each table name appears only once in the list, however many times the XPath
                    // matched it.
                    if (FindCacheTable(cacheTables, tableName) == null)
                    {
                        bool required = XmlUtil.GetAttributeValue<bool>(element, "Required", false);
                        // Only the first attribute of a filter element counts. Its name becomes
                        // the filter name and its value the filter value; for example, <filter
                        // UserUid="x"/> gives name UserUid and value x.
                        XmlElement filter = (XmlElement)element.SelectSingleNode("filter");
                        if (filter != null)
                        {
                            if (filter.Attributes.Count == 0)
                                throw new DeveloperException("The filter node needs an Attribute that specifies the filter");
                            filterName = filter.Attributes[0].Name;
                            filterValue = filter.GetAttribute(filterName);
                            if (filterNames.Contains(filterName) == false)
                                filterNames.Add(filterName);
                        }
                        // For each parent, the parent's existing entry records this table as a
                        // child. If no entry exists yet, a new parent entry is added with this
                        // table as its child.
                        foreach (XmlElement refernceElement in element.SelectNodes("parent"))
                        {
                            string foreignTableName = GetReferenceTableName(refernceElement);
                            ClientCacheManager.CacheTable parentCacheTable = FindCacheTable(cacheTables, foreignTableName);
                            if (parentCacheTable != null)
                                parentCacheTable.ChildTables.Add(tableName);
                            else
                                cacheTables.Add(new ClientCacheManager.CacheTable(foreignTableName, GetLastSyncCurrentVersion(connection, null, tableName), tableName));
                        }
                        // GetLastSyncCurrentVersion also inserts a CacheTable row at -1 for a
                        // table seen for the first time. Because of this, a later
                        // SetLastSyncCurrentVersion has a row to update.
                        cacheTables.Add(new ClientCacheManager.CacheTable(tableName, GetLastSyncCurrentVersion(connection, null, tableName), filterValue, filterName, required));
                    }

                }
            }
            return cacheTables;
        }

        /// <summary>
        /// Linear search with an exact, case-sensitive name match that returns the first hit or
        /// null. The foreach cast requires every list item to be a ClientCacheManager.CacheTable.
        /// </summary>
        protected ClientCacheManager.CacheTable FindCacheTable(List<ApplicationServer.Interfaces.ICacheTable> cacheTables, string tableName)
        {
            foreach (ClientCacheManager.CacheTable cacheTable in cacheTables)
                if (cacheTable.TableName == tableName)
                    return cacheTable;
            return null;
        }

        protected long GetLastSyncCurrentVersion(DbConnection connection, DbTransaction transaction, string tableName)
        {
            using (DbCommand command = sqlLib.CreateCommand())
            {
                command.Connection = connection;
                command.Transaction = transaction;

                command.CommandText = string.Format("SELECT Last_Sync_Version FROM CacheTable WHERE TableName = @TableName");

                command.Parameters.Add(sqlLib.CreateParameter("TableName", tableName));
                long? value = sqlLib.ExecuteScalar<long?>(command);
                if (value.HasValue == false)
                {
                    command.CommandText = string.Format("INSERT CacheTable(TableName) VALUES(@TableName)");
                    sqlLib.ExecuteNonQuery(command);
                    return -1;
                }
                else
                {
                    return value.Value;
                }
            }
        }

        /// <summary>
        /// Updates an existing row only. Rows are created by GetLastSyncCurrentVersion during
        /// GetCacheTables, so a name that never passed through it is silently left without a
        /// version.
        /// </summary>
        protected void SetLastSyncCurrentVersion(DbConnection connection, DbTransaction transaction, string tableName, long last_sync_version)
        {
            using (DbCommand command = sqlLib.CreateCommand())
            {
                command.Connection = connection;
                command.Transaction = transaction;

                command.CommandText = string.Format(
                    "UPDATE CacheTable SET Last_Sync_Version = @last_sync_version WHERE TableName = @TableName");

                command.Parameters.Add(sqlLib.CreateParameter("last_sync_version", last_sync_version));
                command.Parameters.Add(sqlLib.CreateParameter("TableName", tableName));
                sqlLib.ExecuteNonQuery(command);
            }
        }

        /// <summary>
        /// Writes the version row that HasSyncedAndVersionMatch later reads: ParameterName is the
        /// cache database name, StringValue the version, IntegerValue the sequence number, and
        /// BoolValue whether the full sync completed. It is called with false once the required
        /// tables are done and with true after a complete sync.
        /// </summary>
        protected void SetSyncVersion(DbConnection connection, DbTransaction transaction, bool complete)
        {
            // This precondition holds only after HasSyncedAndVersionMatch has loaded both values
            // from the server.
            if (string.IsNullOrEmpty(dbVersion) || dbSequenceNumber == 0)
                throw new DeveloperException("The DBVersion and/or DBSequenceNumber was not set by HasSyncAndVersionMatch been called");
            // Blocks until any background index build has finished.
            indexWait.WaitOne();
            OnStatusChanged("Setting Sync version (" + (complete ? "complete" : "incomplete") + ")");
            using (DbCommand command = sqlLib.CreateCommand())
            {
                command.Connection = connection;
                command.Transaction = transaction;

                command.CommandText = "UPDATE ListProductParameter " +
                    "SET DateTimeValue = GetDate(), " +
                    "StringValue = @DatabaseVersion, " +
                    "IntegerValue = @DatabaseSequenceNumber, " +
                    "BoolValue = @BoolValue " +
                    "WHERE ParameterName = @DatabaseScheme";

                command.Parameters.Add(sqlLib.CreateParameter("DatabaseScheme", sqlLib.DatabaseName));
                command.Parameters.Add(sqlLib.CreateParameter("DatabaseVersion", dbVersion));
                command.Parameters.Add(sqlLib.CreateParameter("BoolValue", complete));
                command.Parameters.Add(sqlLib.CreateParameter("DatabaseSequenceNumber", dbSequenceNumber));
                int rows = sqlLib.ExecuteNonQuery(command);
                // UPDATE first, then INSERT when no row matched, so the table keeps at most one
                // row per database name.
                if (rows > 0)
                    return;
            }
            using (DbCommand command = sqlLib.CreateCommand())
            {
                command.Connection = connection;
                command.Transaction = transaction;

                // The row is inserted with UserDefined 3. TableTruncate keeps rows with that
                // value, so a full sync of ListProductParameter does not erase this version row.
                command.CommandText = "INSERT ListProductParameter(" +
                    "ProductParameterUid, Inactive, UserDefined, ParameterName, DateTimeValue, StringValue, IntegerValue, BoolValue, LastModifiedDate) " +
                    "VALUES(NewId(), 0, 3, @DatabaseScheme, GetDate(), @DatabaseVersion, @DatabaseSequenceNumber, @BoolValue, GetDate())";
                command.Parameters.Add(sqlLib.CreateParameter("DatabaseScheme", sqlLib.DatabaseName));
                command.Parameters.Add(sqlLib.CreateParameter("DatabaseVersion", dbVersion));
                command.Parameters.Add(sqlLib.CreateParameter("DatabaseSequenceNumber", dbSequenceNumber));
                command.Parameters.Add(sqlLib.CreateParameter("BoolValue", complete));
                sqlLib.ExecuteNonQuery(command);
            }
        }

        /// <summary>
        /// Records a filter pair such as UserUid and a uid, then downloads the rows that pair
        /// unlocks for every existing local table whose filter uses that name. Returns false, doing
        /// nothing else, when the pair is already stored, and true otherwise.
        /// </summary>
        protected bool InitializeFilter(string name, Guid uid)
        {
            using (DbConnection connection = sqlLib.CreateConnection())
            {
                connection.Open();
                //check if the name and uid already exist
                using (DbCommand command = sqlLib.CreateCommand())
                {
                    command.Connection = connection;
                    command.CommandText = "SELECT * FROM CacheParentObject WHERE Name = @Name AND Uid = @Uid";

                    command.Parameters.Add(sqlLib.CreateParameter("Name", name));
                    command.Parameters.Add(sqlLib.CreateParameter("Uid", uid));
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            OnStatusChanged("InitializeFilter for " + name + " (" + uid.ToString() + ") was already present");
                            return false;
                        }
                    }
                }
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    using (DbCommand command = sqlLib.CreateCommand())
                    {
                        command.Connection = connection;
                        command.Transaction = transaction;
                        command.CommandText = "INSERT CacheParentObject VALUES(@Name, @Uid)";
                        command.Parameters.Add(sqlLib.CreateParameter("Name", name));
                        command.Parameters.Add(sqlLib.CreateParameter("Uid", uid));
                        sqlLib.ExecuteNonQuery(command);

                        OnStatusChanged("InitializeFilter for " + name + " (" + uid.ToString() + ") was added");

                        // The filter name becomes an attribute test. For "UserUid" the query is
                        // //tables/table/filter[@UserUid], which matches every table filtered by
                        // that attribute.
                        XmlNodeList filterNodes = ReplicationRuleConfig.XmlDocument.SelectNodes(string.Format("//tables/table/filter[@{0}]", name));
                        List<ApplicationServer.Interfaces.ICacheTable> cacheTables = new List<ApplicationServer.Interfaces.ICacheTable>();
                        foreach (XmlElement element in filterNodes)
                        {
                            string tableName = ((XmlElement)element.ParentNode).GetAttribute("name");
                            OnStatusChanged("  " + tableName + " must be checked for new filter rows");
                            if (TableExists(connection, transaction, tableName))
                                cacheTables.Add(new ClientCacheManager.CacheTable(tableName, -1, element.GetAttribute(name), name, false));
                        }
                        // The transaction is committed before the early return, so the
                        // CacheParentObject insert is kept.
                        if (cacheTables.Count == 0)
                        {
                            transaction.Commit();
                            return true;
                        }

                        Stopwatch sw = new Stopwatch();
                        sw.Start();
                        IPrmDataSetSerializer data = WCFConnectionCache.Invoke<ApplicationServer.Interfaces.IClientCacheManager, IPrmDataSetSerializer>(
                            delegate(ApplicationServer.Interfaces.IClientCacheManager service)
                            {
                                return service.GetFilterRows(server.PrmDatabase, Environment.MachineName, cacheTables.ToArray(), uid);
                            }, server.GetURI);
                        // Rows are inserted through RowInsert, which falls back to an update when
                        // the key already exists. All of them commit together with the
                        // CacheParentObject insert.
                        using (DataSet ds = data.LoadIntoNewDataSet())
                        {
                            OnStatusChanged("Retrieving filter rows in " + sw.ElapsedMilliseconds + " ms");
                            foreach (ApplicationServer.Interfaces.ICacheTable ct in cacheTables)
                            {
                                Neo.Core.IEntityMap emap = ObjectContext.EntityMapFactory.GetMap(ct.TableName);
                                DataTable table = ds.Tables[ct.TableName];
                                OnStatusChanged("  Updating " + ct.TableName + " with " + table.Rows.Count + " rows");
                                foreach (DataRow row in table.Rows)
                                    RowInsert(connection, transaction, row, emap);
                            }
                        }
                        transaction.Commit();
                        return true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns, for each filter name, the uids that the server should filter rows by. Names
        /// with no stored uid are absent from the result, and null is returned for a null or empty
        /// names array.
        /// </summary>
        protected Dictionary<string, List<object>> GetParentObjects(DbConnection connection, DbTransaction transaction, string[] names)
        {
            if (names == null || names.Length == 0)
                return null;
            Dictionary<string, List<object>> parentObjects = new Dictionary<string, List<object>>();
            using (DbCommand command = sqlLib.CreateCommand())
            {
                command.Connection = connection;
                command.Transaction = transaction;
                bool hasUserProviderUid = false;
                StringBuilder nameIn = new StringBuilder();
                // For one name the clause is Name = @Name. For several names it is an IN list with
                // one parameter per name. For example, {"UserUid","UserProviderUid","X"} gives
                // Name IN (@Name0,@Name2), because UserProviderUid is handled separately.
                if (names.Length == 1)
                {
                    if (names[0] == "UserProviderUid")
                        hasUserProviderUid = true;
                    else
                        nameIn.Append("Name = @Name");
                    command.Parameters.Add(sqlLib.CreateParameter("Name", names[0]));
                }
                else
                {
                    bool first = true;
                    nameIn.Append("Name IN (");
                    for (int i = 0; i < names.Length; i++)
                    {
                        if (names[i] == "UserProviderUid")
                            hasUserProviderUid = true;
                        else
                        {
                            if (first)
                                first = false;
                            else
                                nameIn.Append(",");
                            string parameterName = "Name" + i.ToString();
                            nameIn.AppendFormat("@{0}", parameterName);
                            command.Parameters.Add(sqlLib.CreateParameter(parameterName, names[i]));
                        }
                    }
                    nameIn.AppendLine(")");
                }
                if (hasUserProviderUid == false)
                {
                    command.CommandText = string.Format("SELECT Name, Uid FROM CacheParentObject WHERE {0} ORDER BY Name", nameIn.ToString());
                }
                else if (finishedFirstSync)
                {
                    StringBuilder sb = new StringBuilder();
                    if (names.Length > 1)
                    {
                        sb.AppendFormat("SELECT Name, Uid FROM CacheParentObject WHERE {0}", nameIn.ToString()).AppendLine();
                        sb.AppendLine("UNION");
                    }
                    sb.AppendFormat("SELECT 'UserProviderUid' AS Name, Uid FROM CacheParentObject WHERE Name='{0}'", "UserUid").AppendLine();
                    sb.AppendLine("UNION");
                    sb.AppendLine("SELECT	'UserProviderUid' AS Name, p.PersonUid AS Uid FROM Provider p INNER JOIN UserPRM u ON p.PersonUid = u.PersonUid");
                    sb.AppendLine("ORDER BY Name");
                    command.CommandText = sb.ToString();
                }
                else
                {
                    // Before the first full sync, the UserProviderUid list is filled from active
                    // providers found through an ObjectContext on the server side. The query below
                    // then adds the stored UserUid values under the same key.
                    using (Neo.Core.ObjectContext context = ObjectContextFactory.CreateDefaultObjectContext(server))
                    {
                        parentObjects.Add("UserProviderUid", new List<object>());
                        ViewFindProviderFactory providerFactory = new ViewFindProviderFactory(context);
                        IEntityObjectList<ViewFindProvider> providers = providerFactory.Find("IsActiveUser={0} AND Inactive=false", true);
                        foreach (ViewFindProvider provider in providers)
                            parentObjects["UserProviderUid"].Add(provider.PersonUid);
                    }
                    command.CommandText = "SELECT 'UserProviderUid' AS Name, Uid FROM CacheParentObject WHERE Name='UserUid'";
                }
                using (DbDataReader reader = sqlLib.ExecuteReader(command))
                {
                    while (reader.Read())
                    {
                        // Rows with a NULL Uid are skipped, so a name whose every uid is NULL
                        // never appears as a key.
                        if (!reader.IsDBNull(reader.GetOrdinal("Uid")))
                        {
                            string key = reader.GetString(reader.GetOrdinal("Name"));
                            if (!parentObjects.ContainsKey(key))
                                parentObjects.Add(key, new List<object>());
                            parentObjects[key].Add(reader.GetGuid(reader.GetOrdinal("Uid")));
                        }
                    }
                    return parentObjects;
                }
            }
        }

        /// <summary>
        /// Drops every filtered table whose filter name has no uids in GetParentObjects' result, so
        /// the server is never asked for rows with an empty filter. Tables without a filter name
        /// are always kept. The backward loop keeps RemoveAt from skipping the item that moves into
        /// the freed index.
        /// </summary>
        protected void RemoveNonMatchedCachedTables(List<ApplicationServer.Interfaces.ICacheTable> cachedTables, Dictionary<string, List<object>>.KeyCollection filterNames)
        {
            for (int i = cachedTables.Count - 1; i >= 0; i--)
            {
                ApplicationServer.Interfaces.ICacheTable cacheTable = cachedTables[i];
                if (!string.IsNullOrEmpty(cacheTable.FilterName))
                {
                    bool hasMatch = false;
                    foreach (string filterName in filterNames)
                        if (cacheTable.FilterName == filterName)
                        {
                            hasMatch = true;
                            break;
                        }
                    if (!hasMatch)
                        cachedTables.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Adds to tableNames every table reached from tableName through delete rules. Cascade
        /// relations are followed further; SetNull relations add only the direct table. For
        /// example, if A cascades to B and B sets null on C, both B and C are added but C is not
        /// expanded.
        /// </summary>
        protected void AddDeleteRelationships(string tableName, List<string> tableNames)
        {
            AddDeleteRelationships(tableName, tableNames, new HashSet<string>());
        }

        private void AddDeleteRelationships(string tableName, List<string> tableNames, HashSet<string> visited)
        {
            if (!visited.Add(tableName))
                return;
            // The shared entity map factory supplies the relations. For each relation, the end
            // that is not the current map is the table affected.
            IEntityMap map = DefaultEntityMapFactory.SharedInstance.GetMap(tableName);
            foreach (string relation in map.Relations)
            {
                RelationInfo relationInfo = map.GetRelationInfo(relation);
                IEntityMap childMap = (relationInfo.ChildEntity == map ? relationInfo.ParentEntity : relationInfo.ChildEntity);
                if (relationInfo.DeleteRule == Rule.Cascade)
                {
                    if (!tableNames.Contains(childMap.TableName))
                        tableNames.Add(childMap.TableName);
                    // Each table is expanded only once, so relations that cascade round in a
                    // loop stop when they come back to a table already visited.
                    AddDeleteRelationships(childMap.TableName, tableNames, visited);
                }
                else if (relationInfo.DeleteRule == Rule.SetNull)
                {
                    if (!tableNames.Contains(childMap.TableName))
                        tableNames.Add(childMap.TableName);
                }
            }
        }

        #region Table object methods
        /// <summary>
        /// True when INFORMATION_SCHEMA.TABLES has a row with this name. Both back ends answer this
        /// query.
        /// </summary>
        protected bool TableExists(DbConnection connection, DbTransaction transaction, string tableName)
        {
            using (DbCommand command = sqlLib.CreateCommand())
            {
                command.Connection = connection;
                command.Transaction = transaction;

                command.CommandText = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE Table_Name = @TableName";
                command.Parameters.Add(sqlLib.CreateParameter("TableName", tableName));
                using (DbDataReader reader = sqlLib.ExecuteReader(command))
                    return reader.Read();
            }
        }

        /// <summary>
        /// Empties a table with DELETE rather than TRUNCATE, so the delete can join a transaction.
        /// ListProductParameter keeps its UserDefined 3 rows, which includes the version row
        /// written by SetSyncVersion.
        /// </summary>
        protected void TableTruncate(DbConnection connection, DbTransaction transaction, string tableName)
        {
            using (DbCommand command = sqlLib.CreateCommand())
            {
                command.Connection = connection;
                command.Transaction = transaction;

                if (tableName == "ListProductParameter")
                    command.CommandText = string.Format("DELETE FROM [{0}] WHERE UserDefined <> 3", tableName);
                else
                    command.CommandText = string.Format("DELETE FROM [{0}]", tableName);
                sqlLib.ExecuteNonQuery(command);
        }
        }

        /// <summary>
        /// Builds CREATE TABLE from the entity map. Column types come from the back-end specific
        /// sqlLib, and nullability comes from IsRequired. The primary key constraint goes only on
        /// the column equal to the map's first primary key column.
        /// </summary>
        protected void TableCreate(DbConnection connection, DbTransaction transaction, IEntityMap emap)
        {
            using (DbCommand command = sqlLib.CreateCommand())
            {
                StringBuilder sb = new StringBuilder();
                foreach (string column in emap.Columns)
                {
                    if (sb.Length > 0)
                        sb.AppendLine(",");
                    string type = sqlLib.GetColumnType(emap, column);
                    sb.AppendFormat("[{0}] {1}", column, type);
                    sb.AppendFormat(" {0}", emap.IsRequired(column) ? "NOT NULL" : "NULL");
                    if (emap.PrimaryKeyColumns[0] == column)
                        sb.AppendFormat(" CONSTRAINT PK_{0} PRIMARY KEY", emap.TableName.StartsWith("List") ? emap.TableName.Substring(4) : emap.TableName);
                }
                sb.AppendLine();
                command.Connection = connection;
                command.Transaction = transaction;

                command.CommandText = string.Format("CREATE TABLE {0} ({1})", emap.TableName, sb.ToString());
                sqlLib.ExecuteNonQuery(command);
            }
        }
        #endregion

        #region Syncing methods
        /// <summary>
        /// Applies one batch of change values for a table and returns the batch size, which Sync
        /// reports as the row count.
        /// </summary>
        protected int TableSync(DbConnection connection, ApplicationServer.Interfaces.ICacheTableValues ctv, long current_sync_version)
        {
            #region Sync full Table
            // On a full sync, the table is emptied first. This delete runs before the transaction
            // below and outside it.
            if (ctv.FullSync)
                TableTruncate(connection, null, ctv.TableName);
            #endregion

            IEntityMap emap = ObjectContext.EntityMapFactory.GetMap(ctv.TableName);
            #region Sync Changed Tables
            using (DbTransaction transaction = connection.BeginTransaction())
            {
                List<ApplicationServer.Interfaces.IChangeValues> exceptionValues = new List<ApplicationServer.Interfaces.IChangeValues>();
                // First pass: rows that hit DuplicatePrimaryKeyException are collected rather than
                // failing the batch. They are retried once after the rest of the batch is applied,
                // with a null list, so a second duplicate throws and the transaction is not
                // committed.
                SaveChangeValues(connection, transaction, ctv, ctv.Values, exceptionValues);
                if (exceptionValues.Count > 0)
                    SaveChangeValues(connection, transaction, ctv, exceptionValues, null);
                // The table version is written only on the batch the server marks as complete.
                // Because it is in the same transaction, rows and version commit together.
                if (ctv.Complete)
                {
                    SetLastSyncCurrentVersion(connection, transaction, ctv.TableName, current_sync_version);
                    // When the server reports no cached objects for the table, its map stops being
                    // treated as cached.
                    if (!ctv.HasCachedObjects)
                        emap.IsCached = EntityMap.CacheType.None;
                    // A non-empty ListFindTable batch raises BusinessObjectUpdated, so listeners
                    // can refresh their ListFindTable data.
                    if (ctv.TableName == "ListFindTable" && ctv.Values.Count > 0)
                        OnBusinessObjectUpdated(typeof(ListFindTable));
                }
                transaction.Commit();
                return ctv.Values.Count;
            }
            #endregion
        }

        /// <summary>
        /// Applies each change by its operation. Every item must be a
        /// ClientCacheManager.ChangeValues or the foreach cast throws. A
        /// DuplicatePrimaryKeyException is queued in exceptionValues when a list is given and
        /// rethrown when it is null, which gives TableSync its retry pass.
        /// </summary>
        protected void SaveChangeValues(DbConnection connection, DbTransaction transaction, ApplicationServer.Interfaces.ICacheTableValues ctv, List<ApplicationServer.Interfaces.IChangeValues> values, List<ApplicationServer.Interfaces.IChangeValues> exceptionValues)
        {
            IEntityMap emap = ObjectContext.EntityMapFactory.GetMap(ctv.TableName);
            foreach (ClientCacheManager.ChangeValues cv in values)
            {
                try
                {
                    switch (cv.Operation)
                    {
                        case ApplicationServer.Interfaces.ChangeValueOperations.Insert:
                            RowInsert(connection, transaction, cv.Values, emap);
                            if (ctv.HasCachedObjects)
                            {
                                object id;
                                // Full-sync rows are laid out like the entity map, so the key is
                                // found by property ordinal. Change-log rows differ, and their id
                                // position is fixed.
                                if (ctv.FullSync)
                                    id = cv.Values[emap.GetPropertyOrdinal(emap.PrimaryKeyColumns[0])];
                                else
                                    id = cv.Values[1];      //change log rows carry the id at position 1
                                emap.SetCachedObjects(new ObjectId(emap.TableName, id));
                            }
                            break;
                        case ApplicationServer.Interfaces.ChangeValueOperations.Delete:
                            // Delete rows carry the primary key at index 0; see the object[]
                            // RowDelete.
                            RowDelete(connection, transaction, cv.Values, emap);
                            break;
                        case ApplicationServer.Interfaces.ChangeValueOperations.Update:
                            RowUpdate(connection, transaction, cv.Values, emap);
                            break;
                    }
                }
                catch (DuplicatePrimaryKeyException)
                {
                    if (exceptionValues != null)
                        exceptionValues.Add(cv);
                    else
                        throw;
                }
            }
        }
        #endregion

        #region Row object methods
        #region Row delete
        protected void RowDelete(DbConnection connection, DbTransaction transaction, DataRow row, IEntityMap emap)
        {
            object primaryKey = row[emap.PrimaryKeyColumns[0]];
            RowDelete(connection, transaction, primaryKey, emap);
        }

        /// <summary>
        /// For change values, the key is taken from the first element.
        /// </summary>
        protected void RowDelete(DbConnection connection, DbTransaction transaction, object[] values, IEntityMap emap)
        {
            object primaryKey = values[0];
            RowDelete(connection, transaction, primaryKey, emap);
        }

        /// <summary>
        /// Deletes by the first primary key column. A missing row is not an error, because the
        /// affected count is ignored. The object is then removed from the map's cached objects so
        /// the cache stops reporting it.
        /// </summary>
        protected void RowDelete(DbConnection connection, DbTransaction transaction, object primaryKey, IEntityMap emap)
        {
            using (DbCommand command = sqlLib.CreateCommand())
            {
                command.Connection = connection;
                command.Transaction = transaction;

                command.CommandText = string.Format("DELETE FROM [{0}] WHERE [{1}] = @{1}", emap.TableName, emap.PrimaryKeyColumns[0]);

                command.Parameters.Add(sqlLib.CreateParameter(emap, emap.PrimaryKeyColumns[0], primaryKey));
                int rowCount = sqlLib.ExecuteNonQuery(command);
            }
            if (emap.HasCachedObjects)
                emap.RemoveCachedObjects(new ObjectId(emap.TableName, primaryKey));
        }
        #endregion

        #region Row update
        protected void RowUpdate(DbConnection connection, DbTransaction transaction, DataRow row, IEntityMap emap, bool tryInsertIfFail = true)
        {
            object primaryKey = row[emap.PrimaryKeyColumns[0]];
            using (DbCommand command = sqlLib.CreateCommand())
            {
                command.Connection = connection;
                command.Transaction = transaction;

                StringBuilder setCommand = new StringBuilder();
                foreach (string column in emap.Columns)
                {
                    command.Parameters.Add(sqlLib.CreateParameter(emap, column, row[column]));
                    if (column != emap.PrimaryKeyColumns[0])
                    {
                        if (setCommand.Length > 0)
                            setCommand.Append(", ");
                        setCommand.AppendFormat("[{0}] = @{0}", column);
                    }
                }
                try
                {
                    RowUpdate(command, setCommand.ToString(), primaryKey, emap);
                }
                catch (NoRowUpdatedException)
                {
                    // When no single row matched, the row is inserted instead. RowInsert calls
                    // back with tryInsertIfFail false, so an insert, then update, then insert
                    // cycle cannot recur.
                    if (tryInsertIfFail)
                    {
                        RowInsert(connection, transaction, row, emap);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Same as the DataRow overload, but the values are positional and must be in the same
        /// order as emap.Columns. Value i is bound to column i.
        /// </summary>
        protected void RowUpdate(DbConnection connection, DbTransaction transaction, object[] values, IEntityMap emap, bool tryInsertIfFail = true)
        {
            object primaryKey = null;
            using (DbCommand command = sqlLib.CreateCommand())
            {
                command.Connection = connection;
                command.Transaction = transaction;

                StringBuilder setCommand = new StringBuilder();
                for (int i = 0; i < emap.Columns.Length; i++)
                {
                    object value = values[i];
                    string column = emap.Columns[i];
                    if (column == emap.PrimaryKeyColumns[0])
                        primaryKey = values;
                    command.Parameters.Add(sqlLib.CreateParameter(emap, column, value));
                    if (column != emap.PrimaryKeyColumns[0])
                    {
                        if (setCommand.Length > 0)
                            setCommand.Append(", ");
                        setCommand.AppendFormat("[{0}] = @{0}", column);
                    }
                }
                try
                {
                    RowUpdate(command, setCommand.ToString(), primaryKey, emap);
                }
                catch (NoRowUpdatedException)
                {
                    // Same fallback as the DataRow overload. A missing row becomes an insert
                    // unless the caller is RowInsert itself.
                    if (tryInsertIfFail)
                    { 
                        RowInsert(connection, transaction, values, emap);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the UPDATE with the prepared parameters. Exactly one affected row is required:
        /// zero, meaning the row is absent, or more than one both raise NoRowUpdatedException,
        /// which the callers turn into an insert.
        /// </summary>
        protected void RowUpdate(DbCommand command, string setText, object primaryKey, IEntityMap emap)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("UPDATE [{0}]", emap.TableName).AppendLine();
            sb.AppendFormat("SET {0}", setText).AppendLine();
            sb.AppendFormat("WHERE [{0}] = @{0}", emap.PrimaryKeyColumns[0], primaryKey);
            command.CommandText = sb.ToString();
            int rowCount = sqlLib.ExecuteNonQuery(command);
            if (rowCount != 1)
                throw new NoRowUpdatedException("The Update command " + command.CommandText + " did not just affect one row.  It changed " + rowCount.ToString() + ".");
        }
        #endregion

        #region Row insert
        /// <summary>
        /// Inserts every mapped column from a DataRow. When the insert raises
        /// DuplicatePrimaryKeyException, it updates the existing row instead, without the insert
        /// fallback. If that update also fails, the original duplicate exception is rethrown, so
        /// SaveChangeValues can queue the row for its retry pass.
        /// </summary>
        protected void RowInsert(DbConnection connection, DbTransaction transaction, DataRow row, IEntityMap emap)
        { 
            using (DbCommand command = sqlLib.CreateCommand())
            {
                command.Connection = connection;
                command.Transaction = transaction;

                object primaryKey = null;
                StringBuilder columns = new StringBuilder();
                StringBuilder values = new StringBuilder();
                foreach (string column in emap.Columns)
                {
                        object value = row[column];
                        command.Parameters.Add(sqlLib.CreateParameter(emap, column, value));
                        if (column == emap.PrimaryKeyColumns[0])
                            primaryKey = value;
                    if (values.Length > 0)
                        values.Append(", ");
                    if (columns.Length > 0)
                        columns.Append(", ");
                    values.AppendFormat("@{0}", column);
                    columns.AppendFormat("[{0}]", column);
                }
                try
                {
                    RowInsert(command, columns.ToString(), values.ToString(), primaryKey, emap);
                }
                catch (DuplicatePrimaryKeyException dpke)
                {
                    try
                    {
                        RowUpdate(connection, transaction, row, emap, false);
                    }
                    catch (Exception)
                    {
                        throw dpke;
                    }
                }
            }
        }

        /// <summary>
        /// Positional version of the insert, with values in emap.Columns order. Other failures are
        /// wrapped in a DeveloperException naming the table.
        /// </summary>
        protected void RowInsert(DbConnection connection, DbTransaction transaction, object[] values, IEntityMap emap)
        {
            using (DbCommand command = sqlLib.CreateCommand())
            {
                command.Connection = connection;
                command.Transaction = transaction;

                object primaryKeyObject = null;
                try
                {
                    StringBuilder columns = new StringBuilder();
                    StringBuilder vaues = new StringBuilder();
                    for (int i = 0; i < emap.Columns.Length; i++)
                    {
                        object value = values[i];
                        string column = emap.Columns[i];
                        if (column == emap.PrimaryKeyColumns[0])
                            primaryKeyObject = value;
                        command.Parameters.Add(sqlLib.CreateParameter(emap, column, value));
                        if (vaues.Length > 0)
                            vaues.Append(", ");
                        if (columns.Length > 0)
                            columns.Append(", ");
                        vaues.AppendFormat("@{0}", column);
                        columns.AppendFormat("[{0}]", column);
                    }
                    try
                    {
                        RowInsert(command, columns.ToString(), vaues.ToString(), primaryKeyObject, emap);
                    }
                    catch (DuplicatePrimaryKeyException dpke)
                    {
                        try
                        {
                            RowUpdate(connection, transaction, values, emap, false);
                        }
                        catch (Exception)
                        {
                            throw dpke;
                        }
                    }
                }
                catch (DuplicatePrimaryKeyException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new DeveloperException("An error occurred while processing a row from table " + emap.TableName, ex);
                }
            }
        }

        protected void RowInsert(DbCommand command, string columns, string values, object primaryKey, IEntityMap emap)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("INSERT [{0}]({1})", emap.TableName, columns).AppendLine();
            sb.AppendFormat("VALUES ({0})", values);
            command.CommandText = sb.ToString();
            sqlLib.ExecuteNonQuery(command);
        }
        #endregion
        #endregion

        #region Set Custom Values
        /// <summary>
        /// Registers the user under both filter names with the same uid. The non-short-circuit |=
        /// makes sure the second call runs even when the first returns true. The result is true if
        /// either pair was newly added.
        /// </summary>
        public bool InitializeUser(Guid userUid)
        {
            bool value = InitializeFilter("UserUid", userUid);
            value |= InitializeFilter("UserProviderUid", userUid);
            return value;
        }
        #endregion

        #region Client Interface Methods
        /// <summary>
        /// Prepares the cache for a user. The database is rebuilt when the stored version is
        /// missing or stale, the user's filter rows are loaded, and the entity map factory is
        /// switched to cache mode. Returns true only when the database was rebuilt.
        /// </summary>
        public bool InitializeClient(bool syncronously, Guid userUid)
        {
            bool initializedFilter = false;
            // The out argument writes the finishedFirstSync field directly.
            if (!HasSyncedAndVersionMatch(out finishedFirstSync))
            {
                CreateDatabase(true, syncronously);
                initializedFilter = true;
            }
            InitializeUser(userUid);
            // This handler is removed again at the end of a complete full sync in Sync.
            TableSynced += new EventHandler<StringEventArgs>(CacheManager_TableSynced);
            DefaultEntityMapFactory.UsesCache = true;
            // On the compact engine with a finished first sync, the view SQL is stored now, either
            // inline or on a lowest-priority thread. Otherwise Sync stores it after the first full
            // sync completes.
            if(finishedFirstSync && sqlLib is PrmSqlLibCe)
            {
                if (finishedFirstSync)
                {
                  if (syncronously)
                    MarkViewsAsCached();
                  else
                  {
                    System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(MarkViewsAsCached));
                    thread.Name = "MarkViewsAsCached";
                    thread.Priority = System.Threading.ThreadPriority.Lowest;
                    thread.Start();
                  }
                }   
            }
            return initializedFilter;
        }

        /// <summary>
        /// Creates the cache database, its tables, its views (SQL Server only) and its indexes.
        /// When the database already exists, reset false leaves it untouched, and reset true
        /// deletes it first.
        /// </summary>
        public void CreateDatabase(bool reset, bool indexSyncronously)
        {
            if (sqlLib.DatabaseExist)
            {
                if (!reset)
                {
                  OnStatusChanged("Database file was found and no reset at " + sqlLib.DatabasePath);
                  return;
                }
                else
                {
                  OnStatusChanged("Database file was found so deleting it at " + sqlLib.DatabasePath);
                  string error;
                  sqlLib.DeleteDatabase(out error);
                }
            }
            OnStatusChanged("Creating the database file at " + sqlLib.DatabasePath);
            sqlLib.CreateDatabase();

            List<string> tableNames = CreateAllTables();
            if (sqlLib is PrmSqlLibSe)
            {
                CreateViews();
            }

            // Indexes are built inline, or on a lowest-priority thread that gets the list of newly
            // created tables. SetSyncVersion waits for that thread through indexWait.
            if (indexSyncronously)
              CreateIndexes(tableNames);
            else
            {
              System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(CreateIndexes));
              thread.Name = "CreateIndexes";
              thread.Priority = System.Threading.ThreadPriority.Lowest;
              thread.Start(tableNames);
            }
        }

        /// <summary>
        /// Determines if the schema of the cache database has synced for the current database schema and has version match
        /// </summary>
        /// <returns></returns>
        public bool HasSyncedAndVersionMatch(out bool finishedFirstSync)
        { 
            // The server version is fetched once and kept in the fields. Each call then checks the
            // local database. It must exist, contain ListProductParameter, and hold a row keyed by
            // the database name whose version string and sequence number match. If the sequence
            // number stored is 42 and the server reports 43, the result is false, and
            // InitializeClient rebuilds the cache.
            finishedFirstSync = false;

            if (string.IsNullOrEmpty(dbVersion) || dbSequenceNumber == 0)
            {
                using (IPrmDataSetSerializer data = SyncTaskManagerClient.StartSyncTaskPDSS(server, typeof(cyviRix.FrameworkBO.Util.VersionInformation), cyviRix.FrameworkBO.Util.VersionInformation.VersionInformationAction.DatabaseVersion))
                {
                    using (DataSet ds = data.LoadIntoNewDataSet())
                    {
                        // Exactly one row is expected. The PrmSeq value must be a boxed int for
                        // the cast below.
                        if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count != 1)
                            throw new DeveloperException("The database version call didn't return the expected Table and Row");
                        dbVersion = ds.Tables[0].Rows[0]["PrmVersion"] as string;
                        dbSequenceNumber = (int)ds.Tables[0].Rows[0]["PrmSeq"];
                    }
                }
            }

            if (sqlLib.DatabaseExist == false)
                return false;
            using (DbConnection connection = sqlLib.CreateConnection())
            {
                connection.Open();
                using (DbCommand command = sqlLib.CreateCommand())
                {
                    command.Connection = connection;
                    command.CommandText = string.Format("SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE Table_Name = '{0}'", "ListProductParameter");
                    using (DbDataReader reader = sqlLib.ExecuteReader(command))
                    {
                        if (reader.Read() == false) // If ListProductParameter doesn't exist then return false
                            return false;
                    }

                    command.CommandText = "SELECT DateTimeValue, StringValue, IntegerValue, BoolValue FROM ListProductParameter WHERE ParameterName = @ParameterName";
                    command.Parameters.Add(sqlLib.CreateParameter("ParameterName", sqlLib.DatabaseName));
                    using (DbDataReader reader = sqlLib.ExecuteReader(command))
                    {
                        if (reader.Read() == false ||
                            reader.GetString(reader.GetOrdinal("StringValue")) != dbVersion ||
                            reader.GetInt32(reader.GetOrdinal("IntegerValue")) != dbSequenceNumber)
                        {
                            reader.Close();
                            connection.Close();
                            return false;
                        }
                        else
                        {
                            // finishedFirstSync comes from BoolValue, which SetSyncVersion writes
                            // as false after the required tables and true after a complete sync.
                            finishedFirstSync = reader.GetBoolean(reader.GetOrdinal("BoolValue"));
                            return true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Downloads changes for the named tables, or for every cached table when tableNames is
        /// null. An empty array does nothing. While another sync runs, the names are queued and
        /// this call returns at once.
        /// </summary>
        public void Sync(string[] tableNames)
        {
            if (tableNames != null && tableNames.Length == 0)
                return;
            lock (tablesToCache)
            {
                if (inSync)
                {
                    // If  tableNames is empty do not add it to the tablesToCache because
                    // this will be able to requeue the cache manager more than once.  This will
                    // cause a full sync to be done more than once.
                    if(tableNames != null && tableNames.Length > 0)
                        tablesToCache.AddRange(tableNames);
                    return;
                }
                inSync = true;
            }

            WCFClientChannel< ApplicationServer.Interfaces.IClientCacheManager > client;
            try
            {
                client = WCFConnectionCache.GetClient<ApplicationServer.Interfaces.IClientCacheManager>(server.GetURI);
            }
            catch
            {
                inSync = false;
                throw;
            }
            // Stays true for a full sync until the first non-required table is seen.
            bool noTablesName = tableNames == null;
            try
            {
                OnSyncing(true);
                
                using (DbConnection connection = sqlLib.CreateConnection())

                {
                    connection.Open();

                    #region Gather each document/table information to pass to ClientCacheManager

                    Stopwatch swtable = new Stopwatch();
                    swtable.Start();

                    OnStatusChanged("Retrieving information for tables to sync");
                    List<string> tableNameTemp;
                    List<ApplicationServer.Interfaces.ICacheTable> cacheTables = GetCacheTables(connection, tableNames, out tableNameTemp);
                    OnStatusChanged("Retrieving filter information for tables to sync");
                    // Only filter names actually used by the selected tables are resolved.
                    Dictionary<string, List<object>> parentObjects = GetParentObjects(connection, null, tableNameTemp.ToArray());

                    if (parentObjects != null && cacheTables.Count > 0)
                        RemoveNonMatchedCachedTables(cacheTables, parentObjects.Keys);

                    // With nothing left to sync, the return still runs the finally block. The
                    // client is disposed, Syncing(false) is raised and queued tables are
                    // processed.
                    if (cacheTables.Count == 0)
                        return;

                    OnStatusChanged("Sending server information on tables to sync", 0, cacheTables.Count);
                    
                    // as pass to server wait returning current_sync_version
                    long current_sync_version = WCFConnectionCache.Invoke<ApplicationServer.Interfaces.IClientCacheManager, long>(delegate(ApplicationServer.Interfaces.IClientCacheManager service)
                    {
                        return service.Initialize(server.PrmDatabase, Environment.MachineName, cacheTables.ToArray(), parentObjects);
                    }, client);

                    string lastTableName = string.Empty;
                    int count = 0;
                    bool isFinished = false;

                    Stopwatch totalSW = new Stopwatch();
                    totalSW.Start();

                    #endregion
                    
                    // Each pass fetches one set of batches. The server returns true when no data
                    // remains.
                    do
                    {
                        #region Actual request to get data for each table from Server

                        Stopwatch sw = new Stopwatch();
                        sw.Start();
                        List<ApplicationServer.Interfaces.ICacheTableValues> values = null;
                        try
                        {
                            isFinished = WCFConnectionCache.Invoke<ApplicationServer.Interfaces.IClientCacheManager, bool>(delegate(ApplicationServer.Interfaces.IClientCacheManager service)
                            {
                                return service.GetCacheTableData(out values);
                            }, client);
                        }
                        catch (System.ServiceModel.CommunicationException cce)
                        {
                            string retry = string.Format("Sync communication error retry: {0}", cce.Message);
                            OnStatusChanged(retry, count, cacheTables.Count);
                            WCFConnectionCache.DisposeClient(client);
                            client = WCFConnectionCache.GetClient<ApplicationServer.Interfaces.IClientCacheManager>(server.GetURI);
                            current_sync_version = WCFConnectionCache.Invoke<ApplicationServer.Interfaces.IClientCacheManager, long>(delegate(ApplicationServer.Interfaces.IClientCacheManager service)
                            {
                                return service.Initialize(server.PrmDatabase, Environment.MachineName, cacheTables.ToArray(), parentObjects);
                            }, client);
                            continue;
                        }

                        double pdssTime = sw.ElapsedMilliseconds;
                        int rowCount = 0;

                        #endregion

                        #region Process data return from Server and Sync to Client

                        // tables nested into CacheTableValues class here - not queries into tables
                        foreach (ClientCacheManager.CacheTableValues ctv in values)            // need to get changes made in current_sync_version to the client
                        {
                            // Counts changes of table name for progress, so several batches of one
                            // table in a row count once.
                            if (ctv.TableName != lastTableName)
                            {
                                count++;
                                lastTableName = ctv.TableName;
                            }

                            // An empty batch only advances the table's version and raises
                            // TableSynced. A non-empty batch is applied by TableSync, which stores
                            // the version only when the batch is complete.
                            if (ctv.Values.Count == 0)
                            {
                                SetLastSyncCurrentVersion(connection, null, ctv.TableName, current_sync_version);
                                OnTableSynced(ctv.TableName);
                            }
                            else
                            {
                                rowCount = TableSync(connection, ctv, current_sync_version);
                            }
                            // Because GetCacheTables sorts required tables first, the first
                            // non-required batch of a full sync is taken as the point where all
                            // required tables are in place. Thread priority is lowered, an
                            // incomplete version is stored and RequiredTablesSynced is raised,
                            // once only.
                            if (noTablesName && !ctv.Required)
                            {
                                noTablesName = false;
                                System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.BelowNormal;
                                SetSyncVersion(connection, null, false);
                                OnRequiredTablesSynced();
                            }

                            // Sync Information
                            string formattedTotalTime;
                            string unitTotalTime;
                            // Elapsed total time is shown in ms below 10 s, in seconds with two
                            // decimals below a minute, and otherwise as
                            // minutes:seconds.milliseconds. For example, 75,500 ms gives
                            // "1:15.500" with the unit min.
                            if (totalSW.ElapsedMilliseconds < 10 * 1000)
                            {
                                formattedTotalTime = totalSW.ElapsedMilliseconds.ToString();
                                unitTotalTime = "ms";
                            }
                            else if (totalSW.ElapsedMilliseconds < 60 * 1000)
                            {
                                formattedTotalTime = totalSW.Elapsed.TotalSeconds.ToString("0.00");
                                unitTotalTime = "s";
                            }
                            else if (totalSW.ElapsedMilliseconds < 60 * 60 * 1000)
                            {
                                formattedTotalTime = totalSW.Elapsed.TotalMinutes.ToString("0") + ":" + totalSW.Elapsed.Seconds + "." + totalSW.Elapsed.Milliseconds;
                                unitTotalTime = "min";
                            }
                            else
                            {
                                formattedTotalTime = totalSW.Elapsed.TotalHours.ToString("0") + ":" + totalSW.Elapsed.Minutes + ":" + totalSW.Elapsed.Seconds + "." + totalSW.Elapsed.Milliseconds;
                                unitTotalTime = "min";
                            }
                            // pdssTime covers only the server call, while sw also includes
                            // applying the rows. A sample status reads "Synced table X with 120
                            // rows in 350ms/1.20s/15.32s".
                            string status =
                                string.Format("{0} table {1} with {2} rows in {3}ms/{4}{5}/{6}{7}",
                                ctv.FullSync ? "Full Synced" :
                                "Synced", ctv.TableName,
                                rowCount, pdssTime,
                                sw.ElapsedMilliseconds > 1000 ? sw.Elapsed.TotalSeconds.ToString("0.00") : sw.ElapsedMilliseconds.ToString(),
                                sw.ElapsedMilliseconds > 1000 ? "s" : "ms",
                                formattedTotalTime,
                                unitTotalTime);
                            OnStatusChanged(status, count, cacheTables.Count);
                        }
                        // When all sync data is process for a table then isFinished is true
                        // When abort is true then client has called for the sync to stop
                        if (isFinished || abort)
                            break;
                        #endregion
                    } while (true);

                    // A full sync that was not aborted stores the complete version, stores the
                    // views on its first completion, drops the TableSynced handler and records the
                    // time for NeedsFullSync.
                    if (tableNames == null && !abort) // Sync Complete
                    {
                        SetSyncVersion(connection, null, true);
                        if (!finishedFirstSync)
                        {
                            MarkViewsAsCached();
                            finishedFirstSync = true;
                        }
                        // Removing a new delegate with the same target and method removes the one
                        // added in InitializeClient.
                        TableSynced -= new EventHandler<StringEventArgs>(CacheManager_TableSynced);
                        lastFullSync = Environment.TickCount;
                    }
                }
            }
            finally
            {
                // Always runs, even on early return or exception. Queued names are copied out and
                // cleared under the lock, then synced by a recursive call on this same thread,
                // unless the run was aborted.
                inSync = false;
                WCFConnectionCache.DisposeClient(client);
                OnSyncing(false);
                lock (tablesToCache)
                    if (tablesToCache.Count > 0 && !abort)
                    {
                        tableNames = new string[tablesToCache.Count];
                        tablesToCache.CopyTo(tableNames);
                        tablesToCache.Clear();
                        Sync(tableNames);
                    }
            }

        }
        #endregion

        /// <summary>
        /// Collects the distinct changed tables plus, for tables with deleted rows, the tables
        /// their delete rules reach. All of them go to one Sync call, which queues them if a sync
        /// is already running.
        /// </summary>
        private void DefaultEntityMapFactory_CachedEntityMapChanged(object sender, DefaultEntityMapFactory.CachedEntityMapEventArgs e)
        {
            List<string> tableNames = new List<string>();
            foreach (DefaultEntityMapFactory.CacheTableInfo cacheInfo in e.Tables)
            {
                if (!tableNames.Contains(cacheInfo.TableName))
                    tableNames.Add(cacheInfo.TableName);
                if (cacheInfo.HasDeletedRows)
                    AddDeleteRelationships(cacheInfo.TableName, tableNames);
            }
            Sync(tableNames.ToArray());
        }

        /// <summary>
        /// After a table syncs, its cached object list is refreshed. With ObjectCache set, every
        /// primary key in the local table is registered as a cached object; without it, the map
        /// stops being cached. A table missing from the rules XML raises a DeveloperException.
        /// </summary>
        private void CacheManager_TableSynced(object sender, StringEventArgs e)
        {
            string tableName = e.Value;
            XmlElement tableElement = (XmlElement)ReplicationRuleConfig.XmlDocument.DocumentElement.SelectSingleNode("//tables/table[@name='" + tableName + "']");
            if (tableElement == null)
                throw new DeveloperException("The table " + e.Value + " was not located in the Replication XML file");
            IEntityMap emap = ObjectContext.EntityMapFactory.GetMap(tableName);
            if (XmlUtil.GetAttributeValue<bool>(tableElement, "ObjectCache", false))
            {
                using (DbConnection connection = sqlLib.CreateConnection())
                {
                    connection.Open();
                    using (DbCommand command = sqlLib.CreateCommand())
                    {
                        command.Connection = connection;
                        command.CommandText = string.Format("SELECT [{0}] FROM [{1}]", emap.PrimaryKeyColumns[0], tableName);
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            List<ObjectId> objectIDs = new List<ObjectId>();
                            while (reader.Read())
                            {
                                object id = reader[emap.PrimaryKeyColumns[0]];
                                ObjectId objectID = new ObjectId(tableName, id);
                                objectIDs.Add(objectID);
                            }
                            // An empty table leaves the map's cached objects unchanged.
                            if (objectIDs.Count > 0)
                                emap.SetCachedObjects(objectIDs.ToArray());
                        }
                    }
                }
            }
            else
                emap.IsCached = EntityMap.CacheType.None;
        }


        #region Properties
        /// <summary>
        /// True when no sync is running and more than syncInterval ms have passed since the last
        /// full sync. For example, with lastFullSync at 1,000,000 it turns true once the tick count
        /// exceeds 1,300,000.
        /// </summary>
        public bool NeedsFullSync
        {
            get { return !inSync && lastFullSync + syncInterval < Environment.TickCount; }
        }
        /// <summary>
        /// Write-only. Sync reads the flag after each batch and before running queued tables, so an
        /// abort takes effect at the next batch boundary.
        /// </summary>
        public bool Abort { set { abort = value; } }
        public bool InSync { get { return inSync; } }
        public PrmSqlLib SqlLib { get { return sqlLib; } }

        public bool FinishedFirstSync { get { return finishedFirstSync; } }
        #endregion

        #region Events
        #region StatusChanged
        public event EventHandler<StringEventArgs> StatusChanged;
        /// <summary>
        /// Three overloads share one event. Listeners can test whether the arguments are
        /// ProgressEventArgs or ProgressMaxEventArgs to get a position and maximum, which must
        /// therefore be StringEventArgs for the event type to accept them.
        /// </summary>
        protected virtual void OnStatusChanged(string value)
        {
            if (StatusChanged != null)
                StatusChanged(this, new StringEventArgs(value));
        }

        protected virtual void OnStatusChanged(string value, int pos)
        {
            if (StatusChanged != null)
                StatusChanged(this, new ProgressEventArgs(pos, value));
        }

        protected virtual void OnStatusChanged(string value, int pos, int max)
        {
            if (StatusChanged != null)
                StatusChanged(this, new ProgressMaxEventArgs(pos, max, value));
        }
        #endregion

        public event EventHandler<GenericEventArgs<bool>> Syncing;
        /// <summary>
        /// Raised with true before a sync starts its work and with false from Sync's finally block.
        /// </summary>
        protected virtual void OnSyncing(bool value)
        {
            if (Syncing != null)
            {
                Syncing(this, new GenericEventArgs<bool>(value));
            }
        }

        public event EventHandler RequiredTablesSynced;
        protected virtual void OnRequiredTablesSynced()
        {
            if (RequiredTablesSynced != null)
                RequiredTablesSynced(this, EventArgs.Empty);
        }

        public event EventHandler<GenericEventArgs<Type>> BusinessObjectUpdated;
        protected virtual void OnBusinessObjectUpdated(Type type)
        {
            if (BusinessObjectUpdated != null)
                BusinessObjectUpdated(this, new GenericEventArgs<Type>(type));
        }

        public event EventHandler<StringEventArgs> TableSynced;
        protected virtual void OnTableSynced(string tableName)
        {
            if (TableSynced != null)
                TableSynced(this, new StringEventArgs(tableName));
        }
        #endregion

        #region Sub Classes
        /// <summary>
        /// Formats a status line. An empty table name gives "Retrieve data from Server in 25ms".
        /// Table Provider with 10 rows in 25 ms gives "Downloading Provider 10 rows in 25ms".
        /// </summary>
        public static string GetStatus(SyncEventArgs e)
        {
            string str;
            if (string.IsNullOrEmpty(e.TableName))
            {
                str = string.Format("Retrieve data from Server in {0}ms", e.SyncTime);
            }
            else
            {
                str = string.Format("Downloading {0} {1} rows in {2}ms", e.TableName, e.RowCount, e.SyncTime);
            }
            return str;
        }
        #endregion

        /// <summary>
        /// Holds the figures for one table download: table name, whether it was a full sync, row
        /// count and time in ms. The values are fixed by the constructor and exposed read-only.
        /// </summary>
        public class SyncEventArgs : EventArgs
        {
          protected int rowCount;
          protected bool fullSync;
          protected string tableName;
          protected long syncTime;
          public SyncEventArgs(string tableName, bool fullSync, int rowCount, long syncTime)
          {
            this.tableName = tableName;
            this.fullSync = fullSync;
            this.rowCount = rowCount;
            this.syncTime = syncTime;
          }

          #region Properties
          public string TableName { get { return tableName; } }
          public bool FullSync { get { return fullSync; } }
          public int RowCount { get { return rowCount; } }
          public long SyncTime { get { return syncTime; } }
          #endregion
        }
    }
}
