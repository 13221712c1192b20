/*
 * Tracks calls left and allowed per minute and the time a lockout ends, with a copy constructor
 * and a Reset back to starting values.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class IcWebClientThrottling
    {
        /// <summary>
        /// With a null source the result matches a new instance, including the MinValue lockout
        /// from the property initializer.
        /// </summary>
        public IcWebClientThrottling(IcWebClientThrottling webClientThrottling)
        {
            if (webClientThrottling == null)
            {
                return;
            }

            CallsLeftPerMinute = webClientThrottling.CallsLeftPerMinute;
            CallsAllowedPerMinute = webClientThrottling.CallsAllowedPerMinute;
            LockoutExpiresAt = webClientThrottling.LockoutExpiresAt;
        }

        public IcWebClientThrottling()
        {
        }

        public int? CallsLeftPerMinute { get; set; }
        public int CallsAllowedPerMinute { get; set; }
        /// <summary>
        /// Starts at DateTime.MinValue rather than null, so a fresh object holds a lockout time
        /// that is already in the past.
        /// </summary>
        public DateTime? LockoutExpiresAt { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Returns all three values to what a new instance holds: null calls left, zero allowed and
        /// a MinValue lockout.
        /// </summary>
        public void Reset()
        {
            CallsLeftPerMinute = null;
            CallsAllowedPerMinute = 0;
            LockoutExpiresAt = DateTime.MinValue;
        }
    }
}
