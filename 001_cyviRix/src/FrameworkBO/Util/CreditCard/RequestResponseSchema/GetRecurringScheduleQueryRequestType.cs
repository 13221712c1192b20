/*
 * Query filters for recurring schedule lines. The int and DateTime members are value types, so any
 * left unset read as zero or DateTime.MinValue.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetRecurringScheduleQueryRequestType
    {
        public int ConsentID { get; set; }
        public DateTime DueDateEnd { get; set; }
        public DateTime DueDateStart { get; set; }
        public int SchedID { get; set; }
        public string Status { get; set; }
    }
}
