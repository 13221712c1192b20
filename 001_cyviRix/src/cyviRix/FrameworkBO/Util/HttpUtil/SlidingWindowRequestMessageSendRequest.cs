using System.Net.Http;

namespace cyviRix.FrameworkBO.Util.HttpUtil
{
    /// <summary>
    /// A prepared HTTP request sent through the rate limiter.
    /// </summary>
    public class SlidingWindowRequestMessageSendRequest : SlidingWindowSendRequest
    {
        public HttpRequestMessage RequestMessage { get; set; }
    }
}
