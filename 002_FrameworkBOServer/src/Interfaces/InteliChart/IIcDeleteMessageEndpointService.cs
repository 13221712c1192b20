using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.Interfaces.InteliChart
{
    /// <summary>
    /// Deletes a secure message at the portal on a client's request (implemented by
    /// IcDeleteMessageService).
    /// </summary>
    public interface IIcDeleteMessageEndpointService
    {
        CommandResult<IcDeleteMessageResponse> DeleteMessageFromClient(IcDeleteMessageRequest request);
    }
}
