using System;

namespace cyviRix.FrameworkBO.Util.HttpUtil
{
    /// <summary>
    /// How long a client waits after a too-many-requests answer that gave no Retry-After.
    /// </summary>
    public static class RateLimiterRetryCalculator
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// A whole number of seconds between the client's minimum and maximum delay, both included, picked at
        /// random so that clients blocked together don't all come back at once. A maximum below the minimum
        /// gives the minimum.
        /// </summary>
        public static int GetRetryDelay(SlidingWindowRateLimiterClientConfig config)
        {
            int min = config.RateLimitingParameters.TooManyRequestMinDelayInSeconds;
            int max = config.RateLimitingParameters.TooManyRequestMaxDelayInSeconds;
            if (max <= min)
            {
                return min;
            }
            lock (random)
            {
                return random.Next(min, max + 1);
            }
        }
    }
}
