using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// A portal intake payment that was posted: the deposit, responsible party, visit and applied
    /// date, queued as JSON for the applied-date update.
    /// </summary>
    public class SaveIntakeVendorPaymentAppliedDateDetails
    {
        public Guid DepositUid { get; set; }
        public Guid AccountResponsiblePartyUid { get; set; }
        public DateTime AppliedDate { get; set; }
        public string IntakeVendorPaymentId { get; set; }
        public Guid? VisitUid { get; set; }
    }
}
