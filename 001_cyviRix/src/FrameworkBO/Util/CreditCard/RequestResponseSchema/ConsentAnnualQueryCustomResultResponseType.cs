/*
 * One consent row combining holder names, masked account and card data, consent type, limits, the
 * consent's date span and its modification times.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ConsentAnnualQueryCustomResultResponseType
    {
        public string AccountResponsiblePartyUid { get; set; }
        public string AcctFirstName { get; set; }
        public string AcctLastName { get; set; }
        public string AcctMask { get; set; }
        public string CardExpDate { get; set; }
        public string CardType { get; set; }
        public int ConsentId { get; set; }
        /// <summary>
        /// ConsentType is an int here, but a string in AreConsentAnnualsOnFileResultResponseType
        /// and in the query requests.
        /// </summary>
        public int ConsentType { get; set; }
        public DateTime CreatedOn { get; set; }
        public string CustomerRefID { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// ExpiredConsent is a string, not a bool like IsEnabled.
        /// </summary>
        public string ExpiredConsent { get; set; }
        public bool IsEnabled { get; set; }
        public decimal LimitLifeTime { get; set; }
        public decimal LimitPerCharge { get; set; }
        public int MerchId { get; set; }
        public DateTime ModifiedOn { get; set; }
        public decimal Remaining { get; set; }
        public DateTime StartDate { get; set; }
    }
}
