/*
 * Declares the columns of a product parameter row: its name, its key, two flags and one column per
 * kind of value. ListProductParameter's typed helpers choose among those value columns by type.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class ListProductParameterBase : EntityObject
    {
        public bool BoolValue { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Each ...Null property reads the same column as its plain partner, so callers can see or
        /// write null where the plain property returns a value type.
        /// </summary>
        public bool? BoolValueNull { get { return GetValue<bool?>("BoolValue"); } set { SetValue(value, "BoolValue"); } }
        public DateTime DateTimeValue { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime? DateTimeValueNull { get { return GetValue<DateTime?>("DateTimeValue"); } set { SetValue(value, "DateTimeValue"); } }
        /// <summary>
        /// DateValue, DecimalValue, RealValue and XMLValue are reachable only through these
        /// properties, since ColumnFor never maps a type to them.
        /// </summary>
        public string DateValue { get { return GetValue<string>(); } set { SetValue(value); } }
        public decimal? DecimalValue { get { return GetValue<decimal?>(); } set { SetValue(value); } }
        public Guid? GuidValue { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int IntegerValue { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? IntegerValueNull { get { return GetValue<int?>("IntegerValue"); } set { SetValue(value, "IntegerValue"); } }
        public string ParameterName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProductParameterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public double? RealValue { get { return GetValue<double?>(); } set { SetValue(value); } }
        public string StringValue { get { return GetValue<string>(); } set { SetValue(value); } }
        public int UserDefined { get { return GetValue<int>(); } set { SetValue(value); } }
        public string XMLValue { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A ParameterName value that the name-based helpers in ListProductParameter can look up.
        /// </summary>
        public const string RecentVisitsTileCacheLimit = "RecentVisitsTileCacheLimit";
    }
}
