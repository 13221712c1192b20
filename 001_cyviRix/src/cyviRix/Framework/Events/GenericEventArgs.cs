/*
 * Event arguments that carry a single value of any type, set once at construction.
 */
using System;

namespace cyviRix.Framework.Events
{
    /// <summary>An event carrying one value.</summary>
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
