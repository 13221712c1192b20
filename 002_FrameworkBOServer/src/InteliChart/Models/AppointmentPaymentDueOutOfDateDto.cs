using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// An appointment whose amounts due changed since they were last sent to the portal.
    /// </summary>
    public class AppointmentPaymentDueOutOfDateDto
    {
        public Guid VendorAppointmentId { get; set; }
        public Guid AccountResponsiblePartyUid { get; set; }
        public string AccountNumber { get; set; }
        public decimal BalanceDue { get; set; }
        public decimal CopayDue { get; set; }
        public decimal MinimumPayment { get; set; }
        public string Merchant { get; set; }
        public string AllocationSetName { get; set; }
        public bool ShouldMatchCopayCptCodes { get; set; }
    }
}
