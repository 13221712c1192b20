/*
 * Starts the UI request asynchronously and returns the response DTO wrapped in a CommandResult.
 */
using System.Threading.Tasks;
using AppService.Core.Models.AucCdsm;
using AppService.Frameworks.Core;
using AppService.Frameworks.Validation;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions {
    public interface IAucCdsmOpenUiAction {
        Task<CommandResult<AucCdsmOpenUiResponseDto>> OpenUiAsync(ObjectContext objectContext, AucCdsmOpenUiRequestDto aucCdsmOpenUiRequestDto);
    }
}
