/*
 * Hands out object contexts, a transactional context and an FDB connection wrapper, all built from
 * the database connection of the server runtime context that is current at the moment of the call.
 * Nothing is cached: every member reads ServerRuntimeContext.CurrentRuntimeContext again. With no
 * current context DBContext is null and PrmServerContext returns null, while the methods that call
 * into DBContext throw NullReferenceException.
 */
using System;
using cyviRix.Framework.Context;
using cyviRix.Framework.DisposableWrappers;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using FDBDataConnection;
using Neo.Core;

namespace FrameworkBO.MobileNeo
{
    /// <summary>
    /// The server's IDBContextProvider (and app server db context, as RepositoryBase expects): object contexts
    /// over the database of the current server runtime context (ServerRuntimeContext.CurrentRuntimeContext.DBConnection).
    /// </summary>
    public class DBContextProvider : IDBContextProvider, IAppServerDbContext
    {
        /// <summary>
        /// Read again on every access and never stored, so one provider instance follows whichever
        /// runtime context is current.
        /// </summary>
        private static ServerRuntimeContext Runtime => ServerRuntimeContext.CurrentRuntimeContext;

        public DBContext DBContext => Runtime?.DBConnection;

        IDBContext IAppServerDbContext.DBContext => DBContext;

        /// <summary>
        /// Null with no runtime context; otherwise a new PRMServerContext on each read, combining
        /// the runtime's server and port with the database server and name. A runtime whose
        /// DBConnection is null makes this throw.
        /// </summary>
        public PRMServerContext PrmServerContext => Runtime == null ? null : new PRMServerContext(Runtime.Server, Runtime.Port, DBContext.Server, DBContext.Database, false);

        public ObjectContext GetDefaultObjectContext(string applicationComponent)
        {
            return DBContext.GetObjectContext(applicationComponent);
        }

        /// <summary>
        /// Unlike the public overload, this forwards the composition root with false as the second
        /// argument; GetTransactionalObjectContext passes true there.
        /// </summary>
        ObjectContext IObjectContextCreator.GetDefaultObjectContext(string applicationComponent, ICompositionRoot contextContainer)
        {
            return DBContext.GetObjectContext(applicationComponent, false, contextContainer);
        }

        public IDisposableLazy<ObjectContext> GetLazyDefaultObjectContext(string applicationComponent, ICompositionRoot contextContainer = null)
        {
            // DBContext is read inside the lambda, so the context used is the one current when the
            // lazy value is first requested, not when this method runs.
            return DisposableLazy.Create(() => DBContext.GetObjectContext(applicationComponent, false, contextContainer), true);
        }

        public ObjectContext CreateCustomObjectContext(string applicationComponent, string databaseName, string databaseServer, Guid userId, string deviceId, string deviceInformation)
        {
            // Opens a context on the named server and database instead of the current runtime's
            // connection.
            return new DBContext(databaseServer, databaseName).GetObjectContext(applicationComponent);
        }

        /// <summary>
        /// A context of its own whose SaveChanges commits its changes together.
        /// </summary>
        public ObjectContext GetTransactionalObjectContext(string applicationComponent, Guid? transactionId = null)
        {
            // The true second argument is the only difference from GetDefaultObjectContext.
            return DBContext.GetObjectContext(applicationComponent, true);
        }

        public IFdbContext GetFdbContext()
        {
            // Each call builds a new FDBConnection from the current connect string; the returned
            // context belongs to the caller, who disposes it.
            return new FdbContext(new FDBConnection(DBContext.ConnectString));
        }

        private sealed class FdbContext : IFdbContext
        {
            public FdbContext(FDBConnection connection) { Connection = connection; }
            public FDBConnection Connection { get; private set; }
            /// <summary>
            /// Dispose clears Connection, so it reads null afterwards.
            /// </summary>
            public void Dispose() { Connection = null; }
        }
    }
}
