/*
 * Request selecting the transactions of one settlement batch log, narrowed by status and type
 * names.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetSettlementHistoryDetailRequestType
    {
        public int BatchLogID { get; set; }
        public string TxStatusName { get; set; }
        public string TxTypeName { get; set; }
    }
}
