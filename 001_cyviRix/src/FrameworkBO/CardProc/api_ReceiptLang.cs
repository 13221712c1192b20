/*
 * Receipt language enum whose only member is ENG = 1.
 */
namespace FrameworkBO.CardProc
{
    [System.Runtime.Serialization.DataContract(Name = "api_ReceiptLang", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public enum api_ReceiptLang : int
    {
        /// <summary>
        /// An unset value is 0, which has no EnumMember, so the serializer rejects it.
        /// </summary>
        [System.Runtime.Serialization.EnumMember] ENG = 1,
    }
}
