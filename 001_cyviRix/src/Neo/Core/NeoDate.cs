/*
 * Wraps a date that may be missing, held as one readonly DateTime? in which null means no date.
 * Every comparison operator funnels into Compare. Compare reduces each side to its raw DateTime?,
 * which is null for both a null reference and NeoDate.Null, and hands the pair to
 * PropertyComparer.CompareValues, so both kinds of absence compare alike. Parsing text and
 * ToString both use the current culture, so a value survives a trip through a string only under
 * the same culture. Instances never change, and AddDays returns a new one.
 */
using System;
using System.Globalization;

namespace Neo.Core
{
    /// <summary>A date that may be null (Neo's date value); converts to and from DateTime, DateTime? and string.</summary>
    [Serializable]
    public sealed class NeoDate : IComparable
    {
        /// <summary>
        /// Readonly, so an instance never changes after construction.
        /// </summary>
        readonly DateTime? value;

        public NeoDate() { }
        public NeoDate(DateTime value) { this.value = value; }
        public NeoDate(int year, int month, int day) : this(new DateTime(year, month, day)) { }
        /// <summary>
        /// Null or empty text gives no date. Other text that is not a date makes DateTime.Parse
        /// throw FormatException.
        /// </summary>
        public NeoDate(string text) { if (!string.IsNullOrEmpty(text)) value = DateTime.Parse(text, CultureInfo.CurrentCulture); }

        /// <summary>
        /// One shared instance is enough because its value cannot change.
        /// </summary>
        public static readonly NeoDate Null = new NeoDate();
        /// <summary>
        /// Creates a new instance on each read, holding today's local date at midnight.
        /// </summary>
        public static NeoDate Today { get { return new NeoDate(DateTime.Today); } }

        public bool IsNull { get { return value == null; } }
        public bool HasValue { get { return value != null; } }
        /// <summary>
        /// Throws InvalidOperationException on a no-date instance, as do DateTime, Year, Month and
        /// Day.
        /// </summary>
        public DateTime Value { get { return value.Value; } }
        public DateTime DateTime { get { return value.Value; } }
        public int Year { get { return value.Value.Year; } }
        public int Month { get { return value.Value.Month; } }
        public int Day { get { return value.Value.Day; } }
        public DateTime? ToNullable() { return value; }
        /// <summary>
        /// A missing date stays missing instead of throwing.
        /// </summary>
        public NeoDate AddDays(int days) { return value.HasValue ? new NeoDate(value.Value.AddDays(days)) : Null; }

        /// <summary>
        /// DateTime.MinValue also counts as empty: new NeoDate(DateTime.MinValue) is empty here but
        /// IsNull is false.
        /// </summary>
        public static bool IsNullOrEmpty(NeoDate date) { return ReferenceEquals(date, null) || date.IsNull || date.value == DateTime.MinValue; }
        public static int Compare(NeoDate a, NeoDate b) { return PropertyComparer.CompareValues(Raw(a), Raw(b)); }
        /// <summary>
        /// Another NeoDate is unwrapped first; any other object goes to CompareValues unchanged.
        /// </summary>
        public int CompareTo(object obj) { return PropertyComparer.CompareValues(value, obj is NeoDate ? Raw((NeoDate)obj) : obj); }

        /// <summary>
        /// Boxing a DateTime? that has no value gives null, so a null reference and NeoDate.Null
        /// both produce null.
        /// </summary>
        static object Raw(NeoDate date) { return ReferenceEquals(date, null) ? null : (object)date.value; }

        public static implicit operator NeoDate(DateTime value) { return new NeoDate(value); }
        public static implicit operator NeoDate(DateTime? value) { return value.HasValue ? new NeoDate(value.Value) : Null; }
        /// <summary>
        /// Throws InvalidOperationException for NeoDate.Null and NullReferenceException for a null
        /// reference.
        /// </summary>
        public static implicit operator DateTime(NeoDate date) { return date.Value; }
        public static implicit operator DateTime?(NeoDate date) { return ReferenceEquals(date, null) ? null : date.value; }
        /// <summary>
        /// A no-date instance gives an empty string, while a null reference gives null.
        /// </summary>
        public static implicit operator string(NeoDate date) { return ReferenceEquals(date, null) ? null : date.ToString(); }
        /// <summary>
        /// Empty text gives the shared Null instance instead of a new one.
        /// </summary>
        public static implicit operator NeoDate(string text) { return string.IsNullOrEmpty(text) ? Null : new NeoDate(text); }

        // Equality treats a null reference and NeoDate.Null alike; the mixed forms keep comparisons with DateTime unambiguous.
        public static bool operator ==(NeoDate a, NeoDate b) { return Compare(a, b) == 0; }
        public static bool operator !=(NeoDate a, NeoDate b) { return Compare(a, b) != 0; }
        /// <summary>
        /// The DateTime side is converted implicitly to a new NeoDate before comparing.
        /// </summary>
        public static bool operator ==(NeoDate a, DateTime b) { return Compare(a, b) == 0; }
        public static bool operator !=(NeoDate a, DateTime b) { return Compare(a, b) != 0; }
        public static bool operator ==(DateTime a, NeoDate b) { return Compare(a, b) == 0; }
        public static bool operator !=(DateTime a, NeoDate b) { return Compare(a, b) != 0; }
        /// <summary>
        /// A DateTime? without a value converts to NeoDate.Null, so a no-date instance equals a
        /// null DateTime?.
        /// </summary>
        public static bool operator ==(NeoDate a, DateTime? b) { return Compare(a, b) == 0; }
        public static bool operator !=(NeoDate a, DateTime? b) { return Compare(a, b) != 0; }
        // A null literal fits the NeoDate and the DateTime? forms alike; the forms over NullLiteral, the type of nothing
        // but null, take it first.
        [System.Runtime.CompilerServices.OverloadResolutionPriority(1)] public static bool operator ==(NeoDate a, NullLiteral b) { return Compare(a, null) == 0; }
        [System.Runtime.CompilerServices.OverloadResolutionPriority(1)] public static bool operator !=(NeoDate a, NullLiteral b) { return Compare(a, null) != 0; }
        [System.Runtime.CompilerServices.OverloadResolutionPriority(1)] public static bool operator ==(NullLiteral a, NeoDate b) { return Compare(null, b) == 0; }
        [System.Runtime.CompilerServices.OverloadResolutionPriority(1)] public static bool operator !=(NullLiteral a, NeoDate b) { return Compare(null, b) != 0; }
        /// <summary>
        /// The constructor is private, so no instance exists and only the null literal converts to
        /// this type.
        /// </summary>
        public sealed class NullLiteral { NullLiteral() { } }
        public static bool operator ==(DateTime? a, NeoDate b) { return Compare(a, b) == 0; }
        public static bool operator !=(DateTime? a, NeoDate b) { return Compare(a, b) != 0; }
        public static bool operator <(NeoDate a, NeoDate b) { return Compare(a, b) < 0; }
        public static bool operator >(NeoDate a, NeoDate b) { return Compare(a, b) > 0; }
        public static bool operator <=(NeoDate a, NeoDate b) { return Compare(a, b) <= 0; }
        public static bool operator >=(NeoDate a, NeoDate b) { return Compare(a, b) >= 0; }
        public static bool operator <(NeoDate a, DateTime b) { return Compare(a, b) < 0; }
        public static bool operator >(NeoDate a, DateTime b) { return Compare(a, b) > 0; }
        public static bool operator <=(NeoDate a, DateTime b) { return Compare(a, b) <= 0; }
        public static bool operator >=(NeoDate a, DateTime b) { return Compare(a, b) >= 0; }
        public static bool operator <(DateTime a, NeoDate b) { return Compare(a, b) < 0; }
        public static bool operator >(DateTime a, NeoDate b) { return Compare(a, b) > 0; }
        public static bool operator <=(DateTime a, NeoDate b) { return Compare(a, b) <= 0; }
        public static bool operator >=(DateTime a, NeoDate b) { return Compare(a, b) >= 0; }
        public static bool operator <(NeoDate a, DateTime? b) { return Compare(a, b) < 0; }
        public static bool operator >(NeoDate a, DateTime? b) { return Compare(a, b) > 0; }
        public static bool operator <=(NeoDate a, DateTime? b) { return Compare(a, b) <= 0; }
        public static bool operator >=(NeoDate a, DateTime? b) { return Compare(a, b) >= 0; }
        public static bool operator <(DateTime? a, NeoDate b) { return Compare(a, b) < 0; }
        public static bool operator >(DateTime? a, NeoDate b) { return Compare(a, b) > 0; }
        public static bool operator <=(DateTime? a, NeoDate b) { return Compare(a, b) <= 0; }
        public static bool operator >=(DateTime? a, NeoDate b) { return Compare(a, b) >= 0; }

        /// <summary>
        /// Only another NeoDate can be equal: a DateTime with the same date gives false here,
        /// although == gives true.
        /// </summary>
        public override bool Equals(object obj) { return obj is NeoDate && this == (NeoDate)obj; }
        /// <summary>
        /// A Nullable with no value hashes to 0, so all no-date instances hash alike, matching
        /// Equals.
        /// </summary>
        public override int GetHashCode() { return value.GetHashCode(); }
        /// <summary>
        /// A missing date gives an empty string whatever the format.
        /// </summary>
        public string ToString(string format) { return value.HasValue ? value.Value.ToString(format) : string.Empty; }
        public string ToShortDateString() { return ToString(); }
        /// <summary>
        /// Writes only the date part, in the current culture's short date format.
        /// </summary>
        public override string ToString() { return value.HasValue ? value.Value.ToShortDateString() : string.Empty; }
    }
}
