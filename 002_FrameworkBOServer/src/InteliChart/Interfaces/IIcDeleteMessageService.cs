/*
 * Sends a delete-message request on demand without a processor argument, returning the payload
 * context and the response.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IIcDeleteMessageService
    {
        (PayloadContext, IcDeleteMessageResponse) SendOnDemand(IcDeleteMessageRequest request);
    }
}
