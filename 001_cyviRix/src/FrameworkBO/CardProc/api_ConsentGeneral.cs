/*
 * Holds one general consent record as delivered in api_ConsentGeneralQryResponse.Consents: account
 * holder, customer and merchant ids, an authorization transaction id, audit fields and a validity
 * window. The same int ConsentType field also appears on api_ConsentAnnual_APR and
 * api_ConsentsExpiringCards.
 */
using System;

namespace FrameworkBO.CardProc
{
    [System.Runtime.Serialization.DataContract(Name = "api_ConsentGeneral", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public class api_ConsentGeneral
    {
        [System.Runtime.Serialization.DataMember] public string AcctHolderFirstName { get; set; }
        [System.Runtime.Serialization.DataMember] public int AcctHolderID { get; set; }
        [System.Runtime.Serialization.DataMember] public string AcctHolderLastName { get; set; }
        /// <summary>
        /// AcctNo and AuthTxID are ints, so a missing element reads as 0 and cannot be told apart
        /// from a real zero.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public int AcctNo { get; set; }
        [System.Runtime.Serialization.DataMember] public int AuthTxID { get; set; }
        [System.Runtime.Serialization.DataMember] public int ConsentType { get; set; }
        [System.Runtime.Serialization.DataMember] public string CreatedBy { get; set; }
        [System.Runtime.Serialization.DataMember] public DateTime CreatedOn { get; set; }
        [System.Runtime.Serialization.DataMember] public int CustID { get; set; }
        [System.Runtime.Serialization.DataMember] public string CustomerRefID { get; set; }
        /// <summary>
        /// StartDate and EndDate are non-nullable, so when either element is missing it reads as
        /// DateTime.MinValue.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public DateTime EndDate { get; set; }
        [System.Runtime.Serialization.DataMember] public int ID { get; set; }
        [System.Runtime.Serialization.DataMember] public bool IsEnabled { get; set; }
        [System.Runtime.Serialization.DataMember] public int MerchID { get; set; }
        [System.Runtime.Serialization.DataMember] public string ModifiedBy { get; set; }
        [System.Runtime.Serialization.DataMember] public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// NumDays is a plain int; this class does not derive it from StartDate and EndDate or
        /// check it against them.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public int NumDays { get; set; }
        [System.Runtime.Serialization.DataMember] public string RPGUID { get; set; }
        [System.Runtime.Serialization.DataMember] public string ServiceDescrip { get; set; }
        [System.Runtime.Serialization.DataMember] public DateTime StartDate { get; set; }
    }
}
