/*
 * Request for settlement batches by status name, within a created-on date window.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetSettlementHistoryRequestType
    {
        public string BatchSettleStatusName { get; set; }
        public DateTime CreatedOnBegin { get; set; }
        public DateTime CreatedOnEnd { get; set; }
    }
}
