/*
 * NumRecords accompanies a TransactionIDs array; neither value is checked against the other.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class CreateSettlementBatchSelectiveRequestType
    {
        public int NumRecords { get; set; }
        public TransactionIDsRequestType[] TransactionIDs { get; set; }
    }
}
