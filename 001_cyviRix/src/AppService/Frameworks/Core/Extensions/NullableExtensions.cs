using System;

namespace AppService.Frameworks.Core.Extensions
{
    public static class NullableExtensions
    {
        /// <summary>
        /// Guid.Empty becomes null.
        /// </summary>
        public static Guid? AsNullable(this Guid value) => value == Guid.Empty ? (Guid?)null : value;

        /// <summary>
        /// null becomes Guid.Empty.
        /// </summary>
        public static Guid AsNonNullable(this Guid? value) => value ?? Guid.Empty;

        /// <summary>
        /// DateTime.MinValue (an unset date) becomes null.
        /// </summary>
        public static DateTime? AsNullable(this DateTime value) => value == DateTime.MinValue ? (DateTime?)null : value;

        /// <summary>
        /// A null or unset NeoDate becomes null.
        /// </summary>
        public static DateTime? AsNullable(this Neo.Core.NeoDate value) => Neo.Core.NeoDate.IsNullOrEmpty(value) ? (DateTime?)null : value.Value;

        /// <summary>
        /// The date as DateTime.ToShortDateString writes it; empty when there is none.
        /// </summary>
        public static string ToShortDateString(this DateTime? value) => value.HasValue ? value.Value.ToShortDateString() : string.Empty;

        /// <summary>
        /// The time as DateTime.ToShortTimeString writes it; empty when there is none.
        /// </summary>
        public static string ToShortTimeString(this DateTime? value) => value.HasValue ? value.Value.ToShortTimeString() : string.Empty;
    }
}
