using System.Data.SqlClient;
using cyviRix.Framework.Interfaces;
using Neo.Core;

namespace cyviRix.Framework.Context
{
    /// <summary>
    /// A database by server and name; creates the object contexts over it.
    /// </summary>
    public class DBContext : ServerContext, IDBContext
    {
        public DBContext(string server, string database) : base(server, 0)
        {
            Database = database;
        }

        /// <summary>A database named by its DBContextString ("server:database").</summary>
        public DBContext(string dbContextString) : this(dbContextString.Substring(0, dbContextString.LastIndexOf(':')), dbContextString.Substring(dbContextString.LastIndexOf(':') + 1))
        {
        }

        public string Database { get; set; }

        public string ConnectString
        {
            get { return new SqlConnectionStringBuilder { DataSource = Server, InitialCatalog = Database, IntegratedSecurity = true }.ConnectionString; }
        }

        /// <summary>"server:database", the form the database is named by in logs and registrations.</summary>
        public string DBContextString => Server + ":" + Database;

        /// <summary>Whether this database is a replication (cache) database of the running server.</summary>
        public bool IsReplicatedDB()
        {
            var runtime = ServerRuntimeContext.CurrentRuntimeContext;
            return runtime != null && runtime.ReplicationClients.Exists(c => c.CacheServer != null
                && string.Equals(c.CacheServer.PrmDatabase.Server, Server, System.StringComparison.OrdinalIgnoreCase)
                && string.Equals(c.CacheServer.PrmDatabase.Database, Database, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A new object context over the process's data store (ObjectContext.DefaultDataStore, which the start sets
        /// to this database's store); manager names the caller.
        /// </summary>
        public ObjectContext GetObjectContext(string manager, bool updateable = false, ICompositionRoot compositionRoot = null)
        {
            return new ObjectContext(ObjectContext.DefaultDataStore);
        }

        /// <summary>A new object context of type T (e.g. ObjectContextCache) over the process's data store.</summary>
        public T GetObjectContext<T>(string manager) where T : ObjectContext, new()
        {
            return new T();
        }
    }
}
