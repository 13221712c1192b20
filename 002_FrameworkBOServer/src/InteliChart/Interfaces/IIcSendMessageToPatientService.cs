/*
 * Sends a message to a patient on demand, returning a named tuple of the payload context and the
 * response.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IIcSendMessageToPatientService
    {
        (PayloadContext payloadContext, IcSendMessageToPatientResponse response) SendOnDemand(IcSendMessageToPatientRequest request);
    }
}
