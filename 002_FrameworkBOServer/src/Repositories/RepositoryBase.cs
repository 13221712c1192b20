/*
 * Base class that holds the injected app-server context for repositories and lets them run a raw
 * SQL statement against that context's connection string.
 */
using FrameworkBO.Server.Repositories.SupportFunctions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;

namespace FrameworkBO.Server.Repositories
{
    public abstract class RepositoryBase : IRepositoryBase
    {
        protected RepositoryBase(IAppServerDbContext appServerDbContext)
        {
            AppServerDbContext = appServerDbContext;
        }

        public void ExecuteUpdateQuery(string querySql)
        {
            // Each call opens its own connection rather than going through an object context.
            SqlCommands.ExecuteUpdateQuery(AppServerDbContext.DBContext.ConnectString, querySql);
        }

        public IAppServerDbContext AppServerDbContext { get; }
    }
}
