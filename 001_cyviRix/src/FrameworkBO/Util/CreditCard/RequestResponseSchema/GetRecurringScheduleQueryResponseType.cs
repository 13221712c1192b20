/*
 * Response returning matched recurring schedule lines plus a NumRecords count.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetRecurringScheduleQueryResponseType
    {
        public int NumRecords { get; set; }
        public RecurringSchedLineResponseType[] RecurringSchedLine { get; set; }
    }
}
