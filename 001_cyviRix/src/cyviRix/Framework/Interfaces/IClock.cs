using System;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// The current time, behind an interface so that time-dependent code can be driven by another clock.
    /// </summary>
    public interface IClock
    {
        DateTimeOffset Now { get; }
        DateTimeOffset UtcNow { get; }
    }
}
