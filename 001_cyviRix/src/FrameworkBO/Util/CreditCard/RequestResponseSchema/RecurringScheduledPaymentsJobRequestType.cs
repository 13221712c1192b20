/*
 * Arguments for the scheduled-payments job: run date, merchant id and default batch user.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class RecurringScheduledPaymentsJobRequestType
    {
        public DateTime Date { get; set; }
        public string DefaultBatchUserUid { get; set; }
        public int MerchID { get; set; }
    }
}
