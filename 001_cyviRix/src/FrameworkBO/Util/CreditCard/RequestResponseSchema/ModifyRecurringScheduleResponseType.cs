/*
 * Response returning the schedule lines after a change, with NumRecords.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ModifyRecurringScheduleResponseType
    {
        public int NumRecords { get; set; }
        public RecurringSchedLineResponseType[] RecurringSchedLine { get; set; }
    }
}
