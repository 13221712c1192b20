namespace cyviRix.FrameworkBO.Util.HttpUtil
{
    /// <summary>
    /// One rate-limited client's settings: requests per sliding interval, the delay range and the longest wait
    /// after a too-many-requests answer, and the key the limiter knows the client by.
    /// </summary>
    public class RateLimitingParametersDto
    {
        public RateLimitingParametersDto(int requestCount, int interval, int bucketCount, int numTokensForDelayResponse, int maxTokensForDelayed, string key)
        {
            RequestsPerInterval = requestCount;
            IntervalInSeconds = interval;
            TooManyRequestMinDelayInSeconds = bucketCount;
            TooManyRequestMaxDelayInSeconds = numTokensForDelayResponse;
            MaxMessageTimeoutInSeconds = maxTokensForDelayed;
            ClientId = key;
        }

        public int RequestsPerInterval { get; }
        public int IntervalInSeconds { get; }
        public int TooManyRequestMinDelayInSeconds { get; }
        public int TooManyRequestMaxDelayInSeconds { get; }
        public int MaxMessageTimeoutInSeconds { get; }
        /// <summary>
        /// The same limit under the name the document linking senders read.
        /// </summary>
        public int MaxMessageTimeout => MaxMessageTimeoutInSeconds;
        public string ClientId { get; }
    }
}
