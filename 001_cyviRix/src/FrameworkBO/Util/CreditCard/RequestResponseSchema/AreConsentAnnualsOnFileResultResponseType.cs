using System;

namespace FrameworkBO.Util.CreditCard
{
    public class AreConsentAnnualsOnFileResultResponseType
    {
        public string AccountResponsiblePartyUid { get; set; }
        public string AcctMask { get; set; }
        public string CardNameDralano { get; set; }
        public DateTime ConsentCreatedOnDate { get; set; }
        public string ConsentType { get; set; }
        public string ExternalId { get; set; }
        public bool IsEnabled { get; set; }
        public string PaymentTypeUid { get; set; }
    }
}
