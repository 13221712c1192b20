/*
 * Declares the nullable-annotation attribute, which holds one byte of nullability flags for each
 * type position it describes.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Event |
        AttributeTargets.Field |
        AttributeTargets.GenericParameter |
        AttributeTargets.Parameter |
        AttributeTargets.Property |
        AttributeTargets.ReturnValue,
        AllowMultiple = false,
        Inherited = false)]
    sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// This is a readonly field, so the reference can't be replaced after construction, but the
        /// array contents can still change.
        /// </summary>
        public readonly byte[] NullableFlags;

        /// <summary>
        /// A single flag is wrapped in a one-element array, so readers always see an array.
        /// </summary>
        public NullableAttribute(byte flag)
        {
            this.NullableFlags = new byte[] { flag };
        }

        /// <summary>
        /// The given array is stored as-is without a copy, so any later change to it by the caller
        /// shows through here.
        /// </summary>
        public NullableAttribute(byte[] flags)
        {
            this.NullableFlags = flags;
        }
    }
}
