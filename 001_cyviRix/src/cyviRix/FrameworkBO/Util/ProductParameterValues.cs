using System;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// The values of one product parameter, one field per kind; a kind not set stays null.
    /// </summary>
    public class ProductParameterValues
    {
        public string StringValue { get; set; }
        public int? IntValue { get; set; }
        public bool? BoolValue { get; set; }
        public decimal? DecimalValue { get; set; }
        public double? DoubleValue { get; set; }
        public Guid? GuidValue { get; set; }
        public DateTime? DateTimeValue { get; set; }
        public NeoDate DateValue { get; set; }
    }
}
