/*
 * Handles incoming callback events asynchronously, returning a CommandResult of
 * IcCallbackEventResponseDto. T must be IcCallbackEventRequestDto or a type derived from it.
 * Priority defaults to false on both overloads, and only the DTO overload has requiresVendorId,
 * defaulting to true.
 */
using AppService.Core.Models.InteliChart;
using AppService.Frameworks.Validation;
using System.Threading.Tasks;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IIcCallbackEventRequestHandler<T> where T : IcCallbackEventRequestDto
    {
        Task<CommandResult<IcCallbackEventResponseDto>> ReceivedAsync(T callbackEventRequestDto, string processorName, bool isPriority = false, bool requiresVendorId = true);
        Task<CommandResult<IcCallbackEventResponseDto>> ReceivedAsync(IcEventDelgateResponseDto eventDelgateResponse, string processorName, bool isPriority= false);
    }
}
