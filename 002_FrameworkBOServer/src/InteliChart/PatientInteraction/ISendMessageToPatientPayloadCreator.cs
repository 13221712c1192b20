/*
 * Declares building a PayloadContext from a processor configuration and a request to send a
 * message to a patient.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface ISendMessageToPatientPayloadCreator
    {
        PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcSendMessageToPatientRequest request);
    }
}
