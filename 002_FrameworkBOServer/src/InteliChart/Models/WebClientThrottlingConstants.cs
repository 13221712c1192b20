/*
 * Holds throttling settings as compile-time const values, which C# copies into each referencing
 * assembly, so a changed value applies there only after a rebuild.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public static class WebClientThrottlingConstants
    {
        public const string WebClientThrottlingCacheKey = "IcWebClientThrottling";
        /// <summary>
        /// 1000 * 60 = 60000 ms, the same one minute as CallThrottleTimeoutInMinutes.
        /// </summary>
        public const int CallThrottleTimeoutInMs = 1000 * 60;
        public const int CallThrottleTimeoutInMinutes = 1;
        public const int ThrottleAtCallsLeftThreshold = 5;

        public const string ThrottleVolumeLeftPerMinute = "THROTTLE_CALL_VOLUME_LEFT_PER_MINUTE";
        public const string ThrottleVolumeAllowedPerMinute = "THROTTLE_CALL_VOLUME_ALLOWED_PER_MINUTE";
        public const string ThrottleLockoutExpires = "THROTTLE_LOCKOUT_EXPIRES";  // HTTP-date format, i.e. RFC 7231 Date Format
        /// <summary>
        /// 'GMT' is a quoted literal, so formatting writes it without converting the time, and ddd
        /// and MMM produce names from the culture used.
        /// </summary>
        public const string ThrottleLockoutExpiresDateTimeFormat = "ddd, dd MMM yyyy HH:mm:ss 'GMT'";
    }
}
