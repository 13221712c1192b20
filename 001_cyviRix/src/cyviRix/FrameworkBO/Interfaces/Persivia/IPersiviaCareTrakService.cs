/*
 * Asynchronously turns a request DTO into a UI-open response, returned inside a CommandResult.
 */
using AppService.Core.Models.Persivia;
using AppService.Frameworks.Validation;
using Neo.Core;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.Persivia
{
    public interface IPersiviaCareTrakService
    {
        Task<CommandResult<CareTrakOpenUiResponseDto>> OpenUiAsyncCareTrak(ObjectContext objectContext, PersiviaCareTrakDto openUiRequestDto);
    }

}
