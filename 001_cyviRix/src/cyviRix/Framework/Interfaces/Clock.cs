/*
 * Supplies the current local and UTC time from the system through the IClock interface.
 */
using System;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// The system clock.
    /// </summary>
    public class Clock : IClock
    {
        public DateTimeOffset Now => DateTimeOffset.Now;
        public DateTimeOffset UtcNow => DateTimeOffset.UtcNow;
    }
}
