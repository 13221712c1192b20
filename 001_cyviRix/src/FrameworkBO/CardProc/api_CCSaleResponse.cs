/*
 * Data contract for a card sale reply. Next to the status members it holds the approval outcome,
 * the approved, authorized and balance amounts, and the AVS and CVV results.
 */
using System;

namespace FrameworkBO.CardProc
{
    [System.Runtime.Serialization.DataContract(Name = "api_CCSaleResponse", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public class api_CCSaleResponse
    {
        [System.Runtime.Serialization.DataMember] public string AVSresult { get; set; }
        [System.Runtime.Serialization.DataMember] public string CVVresult { get; set; }
        [System.Runtime.Serialization.DataMember] public int ErrCode { get; set; }
        [System.Runtime.Serialization.DataMember] public string ErrMsg { get; set; }
        /// <summary>
        /// FunctionOk and TxApproved are separate members, and the contract ties neither one to the
        /// other.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public bool FunctionOk { get; set; }
        [System.Runtime.Serialization.DataMember] public bool IsPartialApproval { get; set; }
        [System.Runtime.Serialization.DataMember] public bool RequiresVoiceAuth { get; set; }
        [System.Runtime.Serialization.DataMember] public string RespMsg { get; set; }
        /// <summary>
        /// The three amounts are decimal and read as 0 when absent.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public decimal ResponseApprovedAmount { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal ResponseAuthorizedAmount { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal ResponseBalanceAmount { get; set; }
        [System.Runtime.Serialization.DataMember] public bool TxApproved { get; set; }
        /// <summary>
        /// TxID is an int while TxnCode is a string; a missing TxID reads as 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public int TxID { get; set; }
        [System.Runtime.Serialization.DataMember] public string TxnCode { get; set; }
    }
}
