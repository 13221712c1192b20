/*
 * Describes a person record that api_ConsentRecurringFullDetailResponse uses for both the account
 * holder and the end customer. It combines contact details, a masked account and card type, a
 * merchant id and audit fields in one flat contract.
 */
using System;

namespace FrameworkBO.CardProc
{
    [System.Runtime.Serialization.DataContract(Name = "api_Person", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public class api_Person
    {
        /// <summary>
        /// AccountNum and ID are ints and read as 0 when absent, the same value a real zero id
        /// would have.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public int AccountNum { get; set; }
        [System.Runtime.Serialization.DataMember] public string AcctMask { get; set; }
        [System.Runtime.Serialization.DataMember] public string Address1 { get; set; }
        [System.Runtime.Serialization.DataMember] public string Address2 { get; set; }
        [System.Runtime.Serialization.DataMember] public string CardType { get; set; }
        [System.Runtime.Serialization.DataMember] public string City { get; set; }
        [System.Runtime.Serialization.DataMember] public string ClientRefID { get; set; }
        [System.Runtime.Serialization.DataMember] public string Company { get; set; }
        [System.Runtime.Serialization.DataMember] public DateTime CreatedOn { get; set; }
        [System.Runtime.Serialization.DataMember] public string Email { get; set; }
        /// <summary>
        /// ExpDate is a non-nullable DateTime, whereas other contracts here keep card expiry as
        /// text. A missing element yields DateTime.MinValue.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public DateTime ExpDate { get; set; }
        [System.Runtime.Serialization.DataMember] public string Firstname { get; set; }
        [System.Runtime.Serialization.DataMember] public int ID { get; set; }
        /// <summary>
        /// LastChanged is a string while CreatedOn is a DateTime, so the two cannot be compared
        /// without parsing.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public string LastChanged { get; set; }
        [System.Runtime.Serialization.DataMember] public string LastName { get; set; }
        [System.Runtime.Serialization.DataMember] public int MerchID { get; set; }
        [System.Runtime.Serialization.DataMember] public string Phone { get; set; }
        [System.Runtime.Serialization.DataMember] public string Service { get; set; }
        [System.Runtime.Serialization.DataMember] public string State { get; set; }
        [System.Runtime.Serialization.DataMember] public string Zip { get; set; }
    }
}
