/*
 * Chooses who receives a receipt: MERCH = 1, CUST = 2 or DUAL = 3.
 */
namespace FrameworkBO.CardProc
{
    [System.Runtime.Serialization.DataContract(Name = "api_ReceiptRecipient", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public enum api_ReceiptRecipient : int
    {
        /// <summary>
        /// There is no member for 0, so serializing a default value fails.
        /// </summary>
        [System.Runtime.Serialization.EnumMember] MERCH = 1,
        [System.Runtime.Serialization.EnumMember] CUST = 2,
        [System.Runtime.Serialization.EnumMember] DUAL = 3,
    }
}
