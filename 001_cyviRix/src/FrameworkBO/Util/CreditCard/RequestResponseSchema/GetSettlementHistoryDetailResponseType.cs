/*
 * Response returning a settlement batch's transaction log rows, with NumRecords.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetSettlementHistoryDetailResponseType
    {
        public int NumRecords { get; set; }
        public TransactionLogResponseType[] TransactionLog { get; set; }
    }
}
