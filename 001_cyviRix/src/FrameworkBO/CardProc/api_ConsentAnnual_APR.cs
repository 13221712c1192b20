/*
 * Describes one annual-type consent as returned by the service: card holder name, masked account,
 * card type and expiry, spending limits and validity dates. With no Order set, the serializer
 * writes members alphabetically, so declaration order here does not change the wire format.
 */
using System;

namespace FrameworkBO.CardProc
{
    [System.Runtime.Serialization.DataContract(Name = "api_ConsentAnnual_APR", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public class api_ConsentAnnual_APR
    {
        [System.Runtime.Serialization.DataMember] public string AcctFirstName { get; set; }
        [System.Runtime.Serialization.DataMember] public string AcctLastName { get; set; }
        [System.Runtime.Serialization.DataMember] public string AcctMask { get; set; }
        [System.Runtime.Serialization.DataMember] public string CardExpDate { get; set; }
        [System.Runtime.Serialization.DataMember] public string CardType { get; set; }
        [System.Runtime.Serialization.DataMember] public int ConsentType { get; set; }
        /// <summary>
        /// The DateTime members are not nullable, so an absent element leaves DateTime.MinValue
        /// rather than null.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public DateTime CreatedOn { get; set; }
        [System.Runtime.Serialization.DataMember] public string CustomerRefID { get; set; }
        [System.Runtime.Serialization.DataMember] public DateTime EndDate { get; set; }
        /// <summary>
        /// ExpiredConsent is a string rather than a bool, and CardExpDate is also text, so both
        /// need parsing before any comparison.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public string ExpiredConsent { get; set; }
        [System.Runtime.Serialization.DataMember] public int ID { get; set; }
        [System.Runtime.Serialization.DataMember] public bool IsEnabled { get; set; }
        /// <summary>
        /// LimitLifeTime, LimitPerCharge and Remaining are decimals, which keeps currency amounts
        /// free of binary floating-point rounding.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public decimal LimitLifeTime { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal LimitPerCharge { get; set; }
        [System.Runtime.Serialization.DataMember] public int MerchID { get; set; }
        [System.Runtime.Serialization.DataMember] public DateTime ModifiedOn { get; set; }
        [System.Runtime.Serialization.DataMember] public string RPGUID { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal Remaining { get; set; }
        [System.Runtime.Serialization.DataMember] public DateTime StartDate { get; set; }
    }
}
