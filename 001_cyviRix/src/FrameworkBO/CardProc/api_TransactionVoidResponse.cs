/*
 * Holds the reply of a void request: the status fields plus the approval flag and transaction id
 * of the void.
 */
using System;

namespace FrameworkBO.CardProc
{
    [System.Runtime.Serialization.DataContract(Name = "api_TransactionVoidResponse", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public class api_TransactionVoidResponse
    {
        [System.Runtime.Serialization.DataMember] public int ErrCode { get; set; }
        [System.Runtime.Serialization.DataMember] public string ErrMsg { get; set; }
        [System.Runtime.Serialization.DataMember] public bool FunctionOk { get; set; }
        [System.Runtime.Serialization.DataMember] public string RespMsg { get; set; }
        /// <summary>
        /// TxApproved and FunctionOk are independent members; a caller reads both.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public bool TxApproved { get; set; }
        [System.Runtime.Serialization.DataMember] public int TxID { get; set; }
    }
}
