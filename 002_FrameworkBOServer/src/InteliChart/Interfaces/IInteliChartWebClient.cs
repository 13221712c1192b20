/*
 * Sends one PayloadContext and returns a SendResponseResultType; returnIfThrottled defaults to
 * false.
 */
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IInteliChartWebClient
    {
        SendResponseResultType SendPayload(PayloadContext payloadContext, bool returnIfThrottled = false);
    }
}
