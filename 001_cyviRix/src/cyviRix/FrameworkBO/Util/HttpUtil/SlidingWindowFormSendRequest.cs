using System.Net.Http;

namespace cyviRix.FrameworkBO.Util.HttpUtil
{
    /// <summary>
    /// A form posted to Url through the rate limiter.
    /// </summary>
    public class SlidingWindowFormSendRequest : SlidingWindowSendRequest
    {
        public string Url { get; set; }
        public HttpContent Form { get; set; }
    }
}
