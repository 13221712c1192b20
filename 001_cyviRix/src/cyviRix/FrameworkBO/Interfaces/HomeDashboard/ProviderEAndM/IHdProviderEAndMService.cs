/*
 * Declares the async service call that answers a ProviderEAndMRequest with a ProviderEAndMDto
 * wrapped in a CommandResult.
 */
using AppService.Core.Models.HomeDashboard.ProviderEAndM;
using AppService.Frameworks.Validation;
using Neo.Core;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard.ProviderEAndM
{
    public interface IHdProviderEAndMService
    {
        Task<CommandResult<ProviderEAndMDto>> GetProviderEAndMLevelsAsync(ObjectContext objectContext, ProviderEAndMRequest request);
    }
}
