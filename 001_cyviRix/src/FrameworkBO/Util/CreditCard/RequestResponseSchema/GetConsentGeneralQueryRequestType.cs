/*
 * Adds DisplayCancelled and DisplayExpired to the annual query filters; these default to false.
 * ConsentID reads as 0 and dates as DateTime.MinValue when unset.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentGeneralQueryRequestType
    {
        public string AccountHolderFirstName { get; set; }
        public string AccountHolderLastName { get; set; }
        public int ConsentID { get; set; }
        public string ConsentType { get; set; }
        public DateTime CreatedOn { get; set; }
        public bool DisplayCancelled { get; set; }
        public bool DisplayExpired { get; set; }
        public DateTime EndDate { get; set; }
        public string RPGUID { get; set; }
        public DateTime StartDate { get; set; }
        public string CustomerReferenceID { get; set; }
    }
}
