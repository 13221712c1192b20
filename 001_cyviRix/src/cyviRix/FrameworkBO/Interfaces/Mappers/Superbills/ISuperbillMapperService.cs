/*
 * Maps a charge capture command into a ChargeCaptureDto, using a flag for session support.
 */
using AppService.Core.Models.Superbills;

namespace cyviRix.FrameworkBO.Interfaces.Mappers.Superbills
{
    public interface ISuperbillMapperService
    {
        ChargeCaptureDto MapToChargeCaptureDto(ChargeCaptureCommandDto command, bool sessionSupport);
    }
}
