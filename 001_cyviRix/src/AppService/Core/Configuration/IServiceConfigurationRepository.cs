using cyviRix;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO;

namespace AppService.Core.Configuration
{
    /// <summary>
    /// The service's configuration (token audience, key and lifetime, registered client ids), as the mobile API set-up wrote it.
    /// </summary>
    public interface IServiceConfigurationRepository
    {
        ServiceConfiguration Configuration { get; }
    }
}
