using AppService.Frameworks.Core.Dependencies;
using FrameworkBO.MobileNeo;
using cyviRix.Framework.Interfaces;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// Shouldn't have to use this class!  Only for usage in legacy entry points
    /// into the BusinessObject library (for things like reports, message bus consumers, app
    /// endpoint starters, etc)
    /// </summary>
    public static class LegacyEntryPointDependencyService
    {
        /// <summary>
        /// The context is set up before the lookup, so a service built on first resolve gets this
        /// customer database rather than none.
        /// </summary>
        public static T GetInstance<T>(IDBContext dbContext = null)
        {
            if (dbContext != null)
            {
                SetupIDBContextProviderIfNeeded(dbContext);
            }

            var instance = DependencyService.Get<T>();
            return instance;
        }

        public static void SetupIDBContextProviderIfNeeded(IDBContext dbContext)
        {
            // When the provider already holds a context, the passed dbContext is ignored, even if
            // it names another server or database.
            var provider = DependencyService.Get<IDBContextProvider>();

            var iDbContext = provider.DBContext;
            if (iDbContext != null)
            {
                // Already exists! Just move on...
                return;
            }

            // If it's not yet created, use dbContext info to create it!
            var dbConfig = new AppService.Core.Models.Configuration.CustomerDatabaseConfig()
            {
                DatabaseName = dbContext.Database,
                DatabaseServerName = dbContext.Server
            };
            var contextProvider = DependencyService.Get<AppService.Core.Services.Users.ICurrentUserContext>();
            // After this call the provider is expected to hand back a context built from the
            // server and database name copied above.
            contextProvider.SetServerDatabaseConfig(dbConfig, true);
            iDbContext = provider.DBContext;
        }
    }
}
