/*
 * Response listing settlement batch log entries and a NumRecords count.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetSettlementHistoryResponseType
    {
        public BatchSettleLogResponseType[] BatchSettleLog { get; set; }
        public int NumRecords { get; set; }
    }
}
