using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Sends an appointment's amounts due and the practice's merchant codes to the portal.
    /// </summary>
    public class AppointmentPaymentDueDto : VendorIdBase
    {
        public Guid VendorAppointmentId { get; set; }
        public string AccountNumber { get; set; }
        public decimal BalanceDue { get; set; }
        public decimal CopayDue { get; set; }
        public decimal MinimumPayment { get; set; }
        public string Merchant { get; set; }
        public string AllocationSetName { get; set; }
        public bool ShouldMatchCopayCptCodes { get; set; }
        public string MerchantCode1 { get; set; }
        public string MerchantCode3 { get; set; }
    }
}
