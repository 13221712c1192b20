using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// A payment a patient made through the portal's intake for an appointment.
    /// </summary>
    public class IntakeTransactionInfoDto
    {
        public string VendorPaymentId { get; set; }
        public string ExternalAppointmentId { get; set; }
        public decimal PaymentAmount { get; set; }
        public DateTime PaymentDate { get; set; }
        public IntakePaymentType PaymentMethod { get; set; }
    }
}
