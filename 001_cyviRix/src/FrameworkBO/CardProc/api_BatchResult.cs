/*
 * Data contract describing the result of a batch, with counts, a net amount and result text
 * alongside ids.
 */
using System;

namespace FrameworkBO.CardProc
{
    [System.Runtime.Serialization.DataContract(Name = "api_BatchResult", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public class api_BatchResult
    {
        [System.Runtime.Serialization.DataMember] public string BatchClose { get; set; }
        [System.Runtime.Serialization.DataMember] public int BatchLogID { get; set; }
        /// <summary>
        /// Decimal keeps the net amount exact.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public decimal BatchNetAmount { get; set; }
        [System.Runtime.Serialization.DataMember] public int BatchNum { get; set; }
        [System.Runtime.Serialization.DataMember] public string BatchOpen { get; set; }
        [System.Runtime.Serialization.DataMember] public int BatchTransCount { get; set; }
        /// <summary>
        /// Code and TxLock are ints here, while api_BatchLog keeps Code and TxLOCK as strings, so
        /// values do not copy across without conversion.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public int Code { get; set; }
        [System.Runtime.Serialization.DataMember] public int RemainingUnsettled { get; set; }
        [System.Runtime.Serialization.DataMember] public string ResultText { get; set; }
        [System.Runtime.Serialization.DataMember] public int TxLock { get; set; }
    }
}
