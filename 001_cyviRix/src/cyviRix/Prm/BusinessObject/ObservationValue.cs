/*
 * Holds one observation result as a Neo entity. Each property reads and writes a stored field of
 * the entity. Helpers classify the value: GetAbnormalFlag turns a short flag code into its text,
 * and TestAgainstRange compares the first metric value with the numeric bounds parsed from the
 * text range fields. UpdateCompleted passes the call on to the linked order.
 * ObservationValueFactory creates and finds these entities within an ObjectContext.
 */
using System;
using System.Globalization;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ObservationValue : ObservationValueBase
    {
        public Guid ObservationValueUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string AbnormalFlagCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime DateTimeValue { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// DateTimeValueNull names the stored field "DateTimeValue", so it is a nullable view of
        /// the same data as DateTimeValue, and a write through either property is seen by both.
        /// </summary>
        public DateTime? DateTimeValueNull { get { return GetValue<DateTime?>("DateTimeValue"); } set { SetValue(value, "DateTimeValue"); } }
        public Guid EnteredByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsVitals { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int Length { get { return GetValue<int>(); } set { SetValue(value); } }
        public string MeasurementUnits { get { return GetValue<string>(); } set { SetValue(value); } }
        public decimal MetricValue1 { get { return GetValue<decimal>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable view of the same stored "MetricValue1" field as MetricValue1, which
        /// TestAgainstRange reads.
        /// </summary>
        public decimal? MetricValue1Null { get { return GetValue<decimal?>("MetricValue1"); } set { SetValue(value, "MetricValue1"); } }
        public decimal MetricValue2 { get { return GetValue<decimal>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable view of the same stored "MetricValue2" field as MetricValue2.
        /// </summary>
        public decimal? MetricValue2Null { get { return GetValue<decimal?>("MetricValue2"); } set { SetValue(value, "MetricValue2"); } }
        public string Modifier1Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid Modifier1Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Modifier2Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid Modifier2Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Modifier3Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid Modifier3Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ObservationItem is resolved and set through the ObservationItemUid field, so it and
        /// ObservationItemUid describe one link.
        /// </summary>
        public ListObservationItem ObservationItem { get { return GetRelatedObject<ListObservationItem>("ObservationItemUid"); } set { SetRelatedObject("ObservationItemUid", value); } }
        public Guid ObservationItemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The link UpdateCompleted follows; resolved through ObservationOrderUid like
        /// ObservationItem above.
        /// </summary>
        public ObservationOrder ObservationOrder { get { return GetRelatedObject<ObservationOrder>("ObservationOrderUid"); } set { SetRelatedObject("ObservationOrderUid", value); } }
        public Guid ObservationOrderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string StringMax { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StringMin { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StringValue { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// String constants for field names, for code that must name a field by string instead of
        /// through a property.
        /// </summary>
        public static class FieldNames { public const string AbnormalFlagCode = "AbnormalFlagCode"; public const string DisplayOrder = "DisplayOrder"; public const string MeasurementUnits = "MeasurementUnits"; public const string Notes = "Notes"; public const string ObservationValue = "ObservationValue"; public const string StringMax = "StringMax"; public const string StringMin = "StringMin"; }

        /// <summary>The text of an abnormal flag code (AL, C, AB, N, any case); another code is returned as it stands.</summary>
        public static string GetAbnormalFlag(string abnormalFlagCode)
        {
            // A null code skips Trim and ToUpper and falls to default, returning null. Trimming
            // and upper-casing only affect matching: " ab " gives "Abnormal", but an unknown "x "
            // comes back as "x ", untouched.
            switch (abnormalFlagCode?.Trim().ToUpper())
            {
                case "AL": return "Alert";
                case "C": return "Critical";
                case "AB": return "Abnormal";
                case "N": return "Normal";
                default: return abnormalFlagCode;
            }
        }

        /// <summary>
        /// Result of TestAgainstRange; Normal is 0 and so is also the enum's default value.
        /// </summary>
        public enum RangeEnum { Normal = 0, Low = 1, High = 2 }

        /// <summary>The first metric value against the value's range (StringMin..StringMax); Normal when either is missing or not a number.</summary>
        public RangeEnum TestAgainstRange()
        {
            decimal min, max;
            // TryParse uses the invariant culture and NumberStyles.Float, so "3.5" and "1e2" parse
            // on any machine. A null, empty or thousands-separated text such as "1,000" fails, and
            // that bound is then ignored.
            bool hasMin = decimal.TryParse(StringMin, NumberStyles.Float, CultureInfo.InvariantCulture, out min);
            bool hasMax = decimal.TryParse(StringMax, NumberStyles.Float, CultureInfo.InvariantCulture, out max);
            // Both bounds are inclusive and Low is tested first. With min "3.5", max "5.0": 3.5 is
            // Normal, 3.4 is Low and 5.1 is High. If min is above max, a value below min is
            // reported Low.
            if (hasMin && MetricValue1 < min)
                return RangeEnum.Low;
            if (hasMax && MetricValue1 > max)
                return RangeEnum.High;
            return RangeEnum.Normal;
        }

        /// <summary>Marks the value's order as updated now (the argument some callers pass, null, is not used).</summary>
        public void UpdateCompleted(object unused = null)
        {
            // The ObservationOrder getter resolves the link through ObservationOrderUid; with no
            // linked order the call does nothing.
            if (ObservationOrder != null)
                ObservationOrder.UpdateCompleted();
        }
        public const string CurrentEntityName = "ObservationValue";
    }

    public class ObservationValueFactory : ObjectFactory<ObservationValue>
    {
        public ObservationValueFactory(ObjectContext context) : base(context) { }
    }
}
