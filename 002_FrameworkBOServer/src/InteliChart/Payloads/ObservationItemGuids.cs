/*
 * Holds fixed observation item identifiers as GUID-formatted string constants, grouped by vital
 * sign. Several signs have numbered variants, and some names carry a unit such as cm, kg or C.
 */
namespace FrameworkBO.Server.InteliChart.Payloads
{
    public static class ObservationItemGuids
    {
        /// <summary>
        /// These are const strings rather than Guid values, so they can appear in switch cases and
        /// attribute arguments. Comparing one against a Guid needs Guid.Parse or a string
        /// comparison in the same format.
        /// </summary>
        public const string BLOOD_PRESSURE_1 = "00000000-0000-0000-7777-100000000073";
        public const string BLOOD_PRESSURE_2 = "00000000-0000-0000-7777-100000000074";
        public const string BLOOD_PRESSURE_3 = "00000000-0000-0000-7777-100000000075";
        public const string BLOOD_PRESSURE_4 = "00000000-0000-0000-7777-100000000076";
        /// <summary>
        /// Each numbered variant is a separate value, so matching only one of them leaves the
        /// others unmatched.
        /// </summary>
        public const string HEART_RATE_1 = "00000000-0000-0000-7777-100000000017";
        public const string HEART_RATE_2 = "00000000-0000-0000-7777-100000000018";
        public const string HEART_RATE_3 = "00000000-0000-0000-7777-100000000019";
        public const string SPO2 = "00000000-0000-0000-7777-100000000012";
        public const string HEAD_CIRCUMFERENCE_CM = "00000000-0000-0000-7777-100000000006";
        public const string RESPIRATORY_RATE = "00000000-0000-0000-7777-100000000010";
        public const string TEMPERATURE_C = "00000000-0000-0000-7777-100000000072";
        public const string BMI = "00000000-0000-0000-7777-100000000007";
        public const string HEIGHT_CM = "00000000-0000-0000-7777-100000000071";
        public const string WEIGHT_KG = "00000000-0000-0000-7777-100000000070";
    }
}
