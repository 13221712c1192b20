/*
 * Answer to whether an annual consent is on file for a party. It gives the card's masked account,
 * names, expiry as text, the consent id, type and creation date, and the payment type. Two
 * decimals hold the per-charge limit and the amount remaining.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class IsConsentAnnualOnFileResponseType
    {
        public string AccountResponsiblePartyUid { get; set; }
        public string AcctMask { get; set; }
        public string CardNameDralano { get; set; }
        public string CardTypeClearingHouse { get; set; }
        public DateTime ConsentCreatedOnDate { get; set; }
        public int ConsentId { get; set; }
        public string ConsentType { get; set; }
        public string ExpDate { get; set; }
        public string ExternalId { get; set; }
        public bool IsCreditCardOnFile { get; set; }
        public string PaymentTypeUid { get; set; }
        public decimal PerChargeLimit { get; set; }
        public decimal RemainingInConsent { get; set; }
    }
}
