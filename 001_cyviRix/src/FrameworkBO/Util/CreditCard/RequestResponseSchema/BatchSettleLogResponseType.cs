/*
 * One settlement batch log row with amount, batch number, open and close markers, record count,
 * response code, lock text, creator and timestamps.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class BatchSettleLogResponseType
    {
        public decimal BatchAmt { get; set; }
        public string BatchClose { get; set; }
        /// <summary>
        /// BatchNO and BatchRecs are strings, unlike the int BatchNum and BatchTransCount of
        /// CreateSettlementBatchSelectiveResponseType.
        /// </summary>
        public string BatchNO { get; set; }
        public string BatchOpen { get; set; }
        public string BatchRecs { get; set; }
        public string Code { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime FinishedOn { get; set; }
        public int ID { get; set; }
        public int MerchID { get; set; }
        public string Released { get; set; }
        public string SettleResp { get; set; }
        public string TxLOCK { get; set; }
    }
}
