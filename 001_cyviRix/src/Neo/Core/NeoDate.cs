using System;

namespace Neo.Core
{
    /// <summary>A date that may be null (Neo's date column value).</summary>
    [Serializable]
    public struct NeoDate : IComparable
    {
        readonly DateTime? value;

        public NeoDate(DateTime value) { this.value = value; }
        public NeoDate(int year, int month, int day) : this(new DateTime(year, month, day)) { }

        public static readonly NeoDate Null = new NeoDate();
        public static NeoDate Today { get { return new NeoDate(DateTime.Today); } }

        public bool IsNull { get { return value == null; } }
        public bool HasValue { get { return value != null; } }
        public DateTime DateTime { get { return value.Value; } }
        public NeoDate AddDays(int days) { return value.HasValue ? new NeoDate(value.Value.AddDays(days)) : Null; }
        public string ToShortDateString() { return ToString(); }
        public DateTime Value { get { return value.Value; } }
        public DateTime? ToNullable() { return value; }

        public static bool IsNullOrEmpty(NeoDate date) { return date.IsNull || date.value == DateTime.MinValue; }
        public static int Compare(NeoDate a, NeoDate b) { return PropertyComparer.CompareValues(a.value, b.value); }
        public int CompareTo(object obj) { return Compare(this, obj is NeoDate ? (NeoDate)obj : obj is DateTime ? new NeoDate((DateTime)obj) : Null); }

        public static implicit operator NeoDate(DateTime value) { return new NeoDate(value); }
        public static implicit operator NeoDate(DateTime? value) { return value.HasValue ? new NeoDate(value.Value) : Null; }
        public static implicit operator DateTime(NeoDate date) { return date.Value; }
        public static implicit operator string(NeoDate date) { return date.ToString(); }
        public static implicit operator NeoDate(string text) { return string.IsNullOrEmpty(text) ? Null : new NeoDate(DateTime.Parse(text, System.Globalization.CultureInfo.CurrentCulture)); }
        public static implicit operator DateTime?(NeoDate date) { return date.value; }
        public static bool operator ==(NeoDate a, NeoDate b) { return Compare(a, b) == 0; }
        public static bool operator !=(NeoDate a, NeoDate b) { return Compare(a, b) != 0; }
        public static bool operator <(NeoDate a, NeoDate b) { return Compare(a, b) < 0; }
        public static bool operator >(NeoDate a, NeoDate b) { return Compare(a, b) > 0; }
        public static bool operator <=(NeoDate a, NeoDate b) { return Compare(a, b) <= 0; }
        public static bool operator >=(NeoDate a, NeoDate b) { return Compare(a, b) >= 0; }

        public override bool Equals(object obj) { return obj is NeoDate && this == (NeoDate)obj; }
        public override int GetHashCode() { return value.GetHashCode(); }
        public string ToString(string format) { return value.HasValue ? value.Value.ToString(format) : string.Empty; }
        public override string ToString() { return value.HasValue ? value.Value.ToShortDateString() : string.Empty; }
    }
}
