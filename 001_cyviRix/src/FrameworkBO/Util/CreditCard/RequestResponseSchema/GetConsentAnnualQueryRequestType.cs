/*
 * Filters on holder names, ConsentID, ConsentType, CustomerReferenceID, RPGUID and three dates.
 * None is nullable, so an unset ConsentID reads as 0 and unset dates read as DateTime.MinValue.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentAnnualQueryRequestType
    {
        public string AccountHolderFirstName { get; set; }
        public string AccountHolderLastName { get; set; }
        public int ConsentID { get; set; }
        public string ConsentType { get; set; }
        public DateTime CreatedOn { get; set; }
        public string CustomerReferenceID { get; set; }
        public DateTime EndDate { get; set; }
        public string RPGUID { get; set; }
        public DateTime StartDate { get; set; }
    }
}
