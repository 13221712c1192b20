namespace cyviRix.FrameworkBO.Util.HttpUtil
{
    /// <summary>
    /// One send through the sliding window rate limiter client: the limiter client it counts
    /// against and how a 429 answer is handled.
    /// </summary>
    public abstract class SlidingWindowSendRequest
    {
        public string ClientId { get; set; }

        /// <summary>
        /// When set, a 429 answer blocks the client for the Retry-After time and the send is tried
        /// once more; otherwise the 429 response is returned.
        /// </summary>
        public bool HandleTooManyRequests { get; set; } = true;

        /// <summary>
        /// Set once the send has been retried after a 429, so it is not retried again.
        /// </summary>
        public bool HasRetried { get; set; }

        /// <summary>
        /// How long the client is blocked after a 429 that carries no Retry-After header.
        /// </summary>
        public int DefaultBlockedUntilDelayInSeconds { get; set; } = 60;
    }
}
