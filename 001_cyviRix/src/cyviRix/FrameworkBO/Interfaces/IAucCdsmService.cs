/*
 * Declares two async calls returning CommandResult-wrapped DTOs. One opens a UI from a request DTO
 * and the other fetches a report from a request detail DTO.
 */
using System.Threading.Tasks;
using AppService.Core.Models.AucCdsm;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Services.AucCsdm.Actions;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IAucCdsmService
    {
        Task<CommandResult<AucCdsmOpenUiResponseDto>> OpenUiAsync(ObjectContext objectContext, AucCdsmOpenUiRequestDto openUiRequestDto);
        Task<CommandResult<AucCdsmReportResponseDto>> GetReportAsync(ObjectContext objectContext, AucCdsmGetReportRequestDetailDto getReportRequestDetailDto);
    }
}
