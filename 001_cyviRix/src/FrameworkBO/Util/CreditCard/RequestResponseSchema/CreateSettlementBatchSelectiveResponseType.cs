/*
 * Settlement batch result: batch number, log id, net amount, open and close text, transaction
 * count, code, result text, lock and the unsettled remainder.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class CreateSettlementBatchSelectiveResponseType
    {
        public string BatchClose { get; set; }
        public int BatchLogID { get; set; }
        public decimal BatchNetAmount { get; set; }
        public int BatchNum { get; set; }
        public string BatchOpen { get; set; }
        public int BatchTransCount { get; set; }
        public int Code { get; set; }
        public decimal RemainingUnsettled { get; set; }
        public string ResultText { get; set; }
        public int TxLock { get; set; }
    }
}
