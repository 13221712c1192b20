/*
 * Keeps the connection details of a SQL Server data store, set at construction and only readable
 * afterwards. It exposes the store's fetch, save and execute calls, and each of them throws the
 * exception that NeedsSqlServer builds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Neo.Core;

namespace Neo.SqlClient
{
    /// <summary>
    /// A data store on one SQL Server database (server, database, implementation factory, client machine), used by a
    /// server on behalf of a client. SQL Server can't run here: each call throws NotSupportedException naming it.
    /// </summary>
    public class PSSqlDataStoreSurrogate
    {
        public PSSqlDataStoreSurrogate(string server, string database, Type implFactoryType, string clientMachineName)
        {
            Server = server;
            Database = database;
            ImplFactoryType = implFactoryType;
            ClientMachineName = clientMachineName;
        }

        public string Server { get; private set; }
        public string Database { get; private set; }
        public Type ImplFactoryType { get; private set; }
        public string ClientMachineName { get; private set; }

        /// <summary>
        /// Builds the exception without throwing it; each caller throws it. The message names the
        /// call, with its table or command text where one is given, followed by Server/Database.
        /// </summary>
        NotSupportedException NeedsSqlServer(string call)
        {
            return new NotSupportedException("PSSqlDataStoreSurrogate." + call + " on " + Server + "/" + Database + " needs SQL Server");
        }

        /// <summary>
        /// A null fetchSpec, or one without an entity map, throws NullReferenceException while the
        /// message is built, before any NotSupportedException.
        /// </summary>
        public DataSet FetchDataSet(IFetchSpecification fetchSpec, int timeout) { throw NeedsSqlServer("FetchDataSet(" + fetchSpec.EntityMap.TableName + ")"); }
        public SyncRowData SaveChanges(DataSet dataset, IDataStoreCommand[] dscs, ICollection<ObjectId> deleteOids, int timeout, bool changesOnly) { throw NeedsSqlServer("SaveChanges"); }
        /// <summary>
        /// The Task-returning methods aren't marked async, so they throw at the call instead of
        /// returning a faulted Task.
        /// </summary>
        public Task<SyncRowData> SaveChangesAsync(DataSet dataset, IDataStoreCommand[] dscs, ICollection<ObjectId> deleteOids, int timeout, bool changesOnly) { throw NeedsSqlServer("SaveChangesAsync"); }
        public int ExecuteNonQuery(IDataStoreCommand[] dscs) { throw NeedsSqlServer("ExecuteNonQuery"); }
        public Task<int> ExecuteNonQueryAsync(IDataStoreCommand[] dscs) { throw NeedsSqlServer("ExecuteNonQueryAsync"); }
        /// <summary>
        /// dsc must not be null, since its CommandText goes into the message.
        /// </summary>
        public object ExecuteScalar(IDataStoreCommand dsc) { throw NeedsSqlServer("ExecuteScalar(" + dsc.CommandText + ")"); }
        public Task<T> ExecuteScalarAsync<T>(IDataStoreCommand dsc) { throw NeedsSqlServer("ExecuteScalarAsync(" + dsc.CommandText + ")"); }
        public object ExecuteWithMessages(IDataStoreCommand dsc) { throw NeedsSqlServer("ExecuteWithMessages(" + dsc.CommandText + ")"); }
        public bool VerifyDelete(string tableName, object[] primaryKeys) { throw NeedsSqlServer("VerifyDelete(" + tableName + ")"); }
        public bool Exists(string tableName, object[] primaryKeys) { throw NeedsSqlServer("Exists(" + tableName + ")"); }
    }
}
