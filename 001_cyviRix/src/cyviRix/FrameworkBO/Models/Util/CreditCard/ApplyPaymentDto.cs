using System;

namespace cyviRix.FrameworkBO.Models.Util.CreditCard
{
    /// <summary>
    /// A patient portal payment to post to an account.
    /// </summary>
    public class ApplyPaymentDto
    {
        public Guid AccountResponsiblePartyUid { get; set; }
        public decimal Amount { get; set; }
        public string ExternalTransactionId { get; set; }
        public string Notes { get; set; }
        public Guid PaymentTypeUid { get; set; }
    }
}
