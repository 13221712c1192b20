/*
 * Base for repositories that hold an app server db context and also reach data through an
 * IDBContextProvider. If the context passed in already implements IDBContextProvider, it is used
 * directly. Otherwise a private adapter forwards the server context, the DB context and the
 * default object context, and refuses custom, transactional and drug database calls.
 * ExecuteUpdateQuery runs raw SQL on the app server connection string through SqlCommands.
 */
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.SupportFunctions;

namespace cyviRix.FrameworkBO.Repositories
{
    public abstract class RepositoryBase : IRepositoryBase
    {
        protected RepositoryBase(IAppServerDbContext appServerDbContext)
        {
            AppServerDbContext = appServerDbContext;
            // With a null context, the as-cast yields null and the adapter is built around null,
            // so its members fail only when they are called.
            DBContextProvider = appServerDbContext as IDBContextProvider ?? new AppServerDbContextProvider(appServerDbContext);
        }

        /// <summary>
        /// The repositories of the mobile layer pass their IDBContextProvider; its implementation is also the app server db context.
        /// </summary>
        protected RepositoryBase(IDBContextProvider dbContextProvider) : this(dbContextProvider as IAppServerDbContext)
        {
            // Overwrites the provider set by the chained constructor, so the caller's own provider
            // wins. If that provider is not also an app server db context, AppServerDbContext
            // stays null.
            DBContextProvider = dbContextProvider;
        }

        protected IDBContextProvider DBContextProvider { get; }

        public IAppServerDbContext AppServerDbContext { get; }

        /// <summary>
        /// The object contexts of a repository the server composes with its app server db context (the server's repositories
        /// derive from the mobile layer's ones, which read through IDBContextProvider).
        /// </summary>
        private sealed class AppServerDbContextProvider : IDBContextProvider
        {
            private readonly IAppServerDbContext _appServerDbContext;

            public AppServerDbContextProvider(IAppServerDbContext appServerDbContext)
            {
                _appServerDbContext = appServerDbContext;
            }

            public cyviRix.Framework.Context.PRMServerContext PrmServerContext => _appServerDbContext.PrmServerContext;
            /// <summary>
            /// Casts the interface's DBContext to the concrete type, which throws
            /// InvalidCastException if the server context returns a different implementation.
            /// </summary>
            public cyviRix.Framework.Context.DBContext DBContext => (cyviRix.Framework.Context.DBContext)_appServerDbContext.DBContext;
            public Neo.Core.ObjectContext GetDefaultObjectContext(string applicationComponent) => _appServerDbContext.GetDefaultObjectContext(applicationComponent);

            /// <summary>
            /// This method and the two below always throw NotSupportedException, because the
            /// adapter wraps a single server context.
            /// </summary>
            public Neo.Core.ObjectContext CreateCustomObjectContext(string applicationComponent, string databaseName, string databaseServer, System.Guid userId, string deviceId, string deviceInformation)
            {
                throw new System.NotSupportedException("CreateCustomObjectContext: the app server db context serves its own database only");
            }

            public Neo.Core.ObjectContext GetTransactionalObjectContext(string applicationComponent, System.Guid? transactionId = null)
            {
                throw new System.NotSupportedException("GetTransactionalObjectContext: the app server db context has no server transactions");
            }

            public IFdbContext GetFdbContext()
            {
                throw new System.NotSupportedException("GetFdbContext: the app server db context has no drug database");
            }
        }

        /// <summary>
        /// Goes through AppServerDbContext, not the provider, so it throws NullReferenceException
        /// in a repository built from a provider that is not an app server db context.
        /// </summary>
        public void ExecuteUpdateQuery(string querySql)
        {
            SqlCommands.ExecuteUpdateQuery(AppServerDbContext.DBContext.ConnectString, querySql);
        }
    }
}
