/*
 * Throttling contract. One method takes an HttpResponseMessage together with its PayloadContext,
 * two methods act on call volume, and a reset accepts an optional replacement
 * IcWebClientThrottling.
 */
using FrameworkBO.Server.InteliChart.Models;
using System.Net.Http;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IWebClientThrottleService
    {
        void ApplyThrottleHeadersReceived(PayloadContext payloadContext, HttpResponseMessage result);

        void ThrottleSendIfCallVolumeTooHigh();

        bool IsCallVolumeTooHigh();

        void ResetWebClientThrottling(IcWebClientThrottling newWct = null);
    }
}
