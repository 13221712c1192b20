/*
 * Data contract for one batch log row, returned inside api_BatchLogQueryResponse. It mixes typed
 * amounts, dates and ids with string members that the service sends as text.
 */
using System;

namespace FrameworkBO.CardProc
{
    [System.Runtime.Serialization.DataContract(Name = "api_BatchLog", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public class api_BatchLog
    {
        /// <summary>
        /// BatchAmt is decimal, so amounts keep exact cents through serialization.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public decimal BatchAmt { get; set; }
        [System.Runtime.Serialization.DataMember] public string BatchClose { get; set; }
        [System.Runtime.Serialization.DataMember] public string BatchNO { get; set; }
        /// <summary>
        /// BatchOpen and BatchClose are strings, unlike CreatedOn and FinishedOn, so they are not
        /// parsed as dates.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public string BatchOpen { get; set; }
        [System.Runtime.Serialization.DataMember] public string BatchRecs { get; set; }
        [System.Runtime.Serialization.DataMember] public string Code { get; set; }
        [System.Runtime.Serialization.DataMember] public string CreatedBy { get; set; }
        /// <summary>
        /// DateTime members cannot be null; one missing from the reply reads as DateTime.MinValue.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public DateTime CreatedOn { get; set; }
        [System.Runtime.Serialization.DataMember] public DateTime FinishedOn { get; set; }
        [System.Runtime.Serialization.DataMember] public int ID { get; set; }
        [System.Runtime.Serialization.DataMember] public int MerchID { get; set; }
        [System.Runtime.Serialization.DataMember] public string Released { get; set; }
        [System.Runtime.Serialization.DataMember] public string SettleResp { get; set; }
        [System.Runtime.Serialization.DataMember] public string TxLOCK { get; set; }
    }
}
