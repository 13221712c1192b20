/*
 * Wraps a DateTime so it converts implicitly from DateTime and NeoDate and to DateTime?. Equality
 * and ordering both go through one null-aware Compare that places null before any value.
 */
using System;

namespace cyviRix.Framework.Types
{
    /// <summary>
    /// A date and time value of the product's data (converts to and from DateTime).
    /// </summary>
    [Serializable]
    public class PrmDateTime : IComparable
    {
        public PrmDateTime(DateTime value)
        {
            Value = value;
        }

        public DateTime Value { get; }

        public static implicit operator PrmDateTime(DateTime value) => new PrmDateTime(value);

        /// <summary>
        /// Needs a non-null value; for a null reference, the DateTime? conversion gives null
        /// instead.
        /// </summary>
        public static explicit operator DateTime(PrmDateTime value) => value.Value;

        public static implicit operator DateTime?(PrmDateTime value) => value?.Value;

        /// <summary>
        /// An empty NeoDate converts to null rather than to a value.
        /// </summary>
        public static implicit operator PrmDateTime(Neo.Core.NeoDate value) => Neo.Core.NeoDate.IsNullOrEmpty(value) ? null : new PrmDateTime(value.Value);

        /// <summary>Two values are equal when they hold the same date and time (both null alike).</summary>
        public static bool operator ==(PrmDateTime left, PrmDateTime right) => Compare(left, right) == 0;

        public static bool operator !=(PrmDateTime left, PrmDateTime right) => Compare(left, right) != 0;

        /// <summary>
        /// Agrees with == for two non-null values; null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj) => obj is PrmDateTime other && Value == other.Value;

        public override int GetHashCode() => Value.GetHashCode();

        public string ToShortDateString()
        {
            return Value.ToShortDateString();
        }

        /// <summary>Compares two values; null sorts first.</summary>
        public static int Compare(PrmDateTime left, PrmDateTime right)
        {
            // Covers two nulls and the same instance, both of which count as equal.
            if (ReferenceEquals(left, right)) return 0;
            if (ReferenceEquals(left, null)) return -1;
            if (ReferenceEquals(right, null)) return 1;
            return DateTime.Compare(left.Value, right.Value);
        }

        public int CompareTo(object obj)
        {
            // Anything that is not a PrmDateTime is read as null, so this instance sorts after it
            // and the result is 1.
            return Compare(this, obj as PrmDateTime);
        }

        public string ToString(string format)
        {
            return Value.ToString(format);
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
