/*
 * Returns NumRecords beside an array of RecurringSchedLineResponseType rows; the count is not
 * derived from the array.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class CancelRecurringScheduleResponseType
    {
        public int NumRecords { get; set; }
        public RecurringSchedLineResponseType[] RecurringSchedLine { get; set; }
    }
}
