/*
 * Declares building a PayloadContext from a processor configuration and a delete-message request,
 * with the same shape as the send-message payload creator.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.PatientInteraction.SecureMessaging
{
    public interface IIcDeleteMessagePayloadCreator
    {
        PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcDeleteMessageRequest request);
    }
}
