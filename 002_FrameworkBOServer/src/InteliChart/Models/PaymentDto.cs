using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// A payment a patient made through the portal for an account.
    /// </summary>
    public class PaymentDto
    {
        public string AccountNumber { get; set; }
        public decimal Amount { get; set; }
        public DateTime DateTime { get; set; }
        public PaymentType Method { get; set; }
        public string TransactionId { get; set; }
    }
}
