using System;
using cyviRix.Framework.Interfaces;

namespace AppService.Frameworks.Core.Extensions
{
    public static class DisposableLazyExtensions
    {
        /// <summary>
        /// Hands an object the caller already holds to code that takes a lazy one; disposing the
        /// wrapper leaves the object to its owner.
        /// </summary>
        public static IDisposableLazy<T> ToStaticDisposableLazy<T>(this T value)
        {
            return new StaticDisposableLazy<T>(value);
        }

        private sealed class StaticDisposableLazy<T> : IDisposableLazy<T>
        {
            public StaticDisposableLazy(T value) { Value = value; }
            public T Value { get; }
            public bool IsValueCreated => true;
            public void Dispose() { }
        }
    }
}
