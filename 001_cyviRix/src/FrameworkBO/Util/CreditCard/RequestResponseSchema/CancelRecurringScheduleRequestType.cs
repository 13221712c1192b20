/*
 * Carries only the int SchedID, which reads as 0 when unset.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class CancelRecurringScheduleRequestType
    {
        public int SchedID { get; set; }
    }
}
