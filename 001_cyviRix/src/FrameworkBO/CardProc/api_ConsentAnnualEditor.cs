/*
 * Data contract holding the editable values of an annual consent: limits, day count, description,
 * card expiry and contact fields.
 */
using System;

namespace FrameworkBO.CardProc
{
    [System.Runtime.Serialization.DataContract(Name = "api_ConsentAnnualEditor", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public class api_ConsentAnnualEditor
    {
        [System.Runtime.Serialization.DataMember] public string CustomerRefID { get; set; }
        [System.Runtime.Serialization.DataMember] public string Email { get; set; }
        /// <summary>
        /// ExpMonth and ExpYear are separate ints, and either one reads as 0 when the message
        /// leaves it out.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public int ExpMonth { get; set; }
        [System.Runtime.Serialization.DataMember] public int ExpYear { get; set; }
        /// <summary>
        /// The limits are decimal, matching LimitLifeTime and LimitPerCharge in api_ConsentAnnual.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public decimal LimitLifeTime { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal LimitPerCharge { get; set; }
        [System.Runtime.Serialization.DataMember] public int NumDays { get; set; }
        [System.Runtime.Serialization.DataMember] public string RPGUID { get; set; }
        [System.Runtime.Serialization.DataMember] public string ServiceDescrip { get; set; }
        /// <summary>
        /// Zip is a string, so leading zeros survive.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public string Zip { get; set; }
    }
}
