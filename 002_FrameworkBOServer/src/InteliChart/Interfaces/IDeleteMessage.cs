/*
 * Builds a delete-message request payload. SendOnDemand returns an unnamed tuple of the
 * PayloadContext and the IcDeleteMessageResponse.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IDeleteMessage
    {
        PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcDeleteMessageRequest request);
        (PayloadContext, IcDeleteMessageResponse) SendOnDemand(IcProcessorDto icProcessorDto, IcDeleteMessageRequest request);
    }
}
