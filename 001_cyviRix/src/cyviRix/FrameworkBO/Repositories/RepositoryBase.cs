using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.SupportFunctions;

namespace cyviRix.FrameworkBO.Repositories
{
    /// <summary>
    /// Base for repositories that need the app server database context; subclasses share its
    /// connection string for raw SQL updates.
    /// </summary>
    public abstract class RepositoryBase : IRepositoryBase
    {
        protected RepositoryBase(IAppServerDbContext appServerDbContext)
        {
            AppServerDbContext = appServerDbContext;
        }

        /// <summary>
        /// The repositories of the mobile layer pass their IDBContextProvider; its implementation is also the app server db context.
        /// </summary>
        protected RepositoryBase(IDBContextProvider dbContextProvider) : this(dbContextProvider as IAppServerDbContext)
        {
            DBContextProvider = dbContextProvider;
        }

        protected IDBContextProvider DBContextProvider { get; }

        public IAppServerDbContext AppServerDbContext { get; }

        /// <summary>
        /// Runs the SQL inside its own transaction on a new connection, so it commits or rolls back
        /// independently of any object context.
        /// </summary>
        public void ExecuteUpdateQuery(string querySql)
        {
            SqlCommands.ExecuteUpdateQuery(AppServerDbContext.DBContext.ConnectString, querySql);
        }
    }
}
