using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.Interfaces.InteliChart
{
    /// <summary>
    /// Sends a secure message to a patient through the portal on a client's request (implemented
    /// by IcSendMessageToPatientService).
    /// </summary>
    public interface IIcSendMessageToPatientEndpointService
    {
        CommandResult<IcSendMessageToPatientResponse> SendMessageToPatientFromClient(IcSendMessageToPatientRequest request);
    }
}
