using AppService.Core.Models.Configuration;
using AppService.Core.Models.Users;

namespace AppService.Core.Services.Users
{
    /// <summary>
    /// Who the current call runs for, and the cache partition and database that go with it.
    /// </summary>
    public interface ICurrentUserContext
    {
        string CacheKey { get; }

        CurrentUser CurrentUser { get; set; }

        CustomerDatabaseConfig CurrentUserDatabaseConfig { get; }

        void SetServerDatabaseConfig(CustomerDatabaseConfig serverConfig, bool setCacheKey);
    }
}
