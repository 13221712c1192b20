/*
 * Request changing one schedule line, picked by SchedID, to a new due date and payment amount.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ModifyRecurringScheduleRequestType
    {
        public DateTime DueDate { get; set; }
        public decimal PaymentAmount { get; set; }
        public int SchedID { get; set; }
    }
}
