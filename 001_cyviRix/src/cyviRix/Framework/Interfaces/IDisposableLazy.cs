using System;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// A value created on first use and disposed with its holder.
    /// </summary>
    public interface IDisposableLazy<out T> : IDisposable
    {
        T Value { get; }
        bool IsValueCreated { get; }
    }
}
