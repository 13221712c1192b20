/*
 * Bundles the state of one timespan input: the raw value, its edit and result text, the time-frame
 * id, its input settings, and an optional calculated date.
 */
using System;

namespace AppService.Core.Models.Common
{
    public class TimespanControlProperties
    {
        public DateTime? CalculatedDateTime { get; set; }
        public TimeFrameInputDto DateTimeProperties { get; set; }
        public string EditText { get; set; }
        public string ResultText { get; set; }
        public Guid TimeFrameUid { get; set; }
        public string Value { get; set; }
    }
}
