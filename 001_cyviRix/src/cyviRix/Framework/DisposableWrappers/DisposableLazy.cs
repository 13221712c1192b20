using System;
using cyviRix.Framework.Interfaces;

namespace cyviRix.Framework.DisposableWrappers
{
    /// <summary>
    /// Creates the value on first access of Value; disposes it (when created and disposable) on Dispose.
    /// </summary>
    public class DisposableLazy<T> : IDisposableLazy<T>
    {
        private readonly Lazy<T> _lazy;

        public DisposableLazy(Func<T> factory, bool isThreadSafe)
        {
            _lazy = new Lazy<T>(factory, isThreadSafe);
        }

        public T Value => _lazy.Value;

        public bool IsValueCreated => _lazy.IsValueCreated;

        public void Dispose()
        {
            if (_lazy.IsValueCreated)
            {
                (_lazy.Value as IDisposable)?.Dispose();
            }
        }
    }

    public static class DisposableLazy
    {
        public static DisposableLazy<T> Create<T>(Func<T> factory, bool isThreadSafe)
        {
            return new DisposableLazy<T>(factory, isThreadSafe);
        }
    }
}
