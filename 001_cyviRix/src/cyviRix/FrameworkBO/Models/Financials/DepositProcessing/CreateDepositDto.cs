using System;

namespace cyviRix.FrameworkBO.Models.Financials.DepositProcessing
{
    /// <summary>
    /// What DepositProcessorService.CreateDeposit needs to create one deposit.
    /// </summary>
    public class CreateDepositDto
    {
        public Guid AccountResponsiblePartyUid { get; set; }
        public decimal Amount { get; set; }
        public Guid AppointmentUid { get; set; }
        public string Comment { get; set; }
        /// <summary>The batch user whose open batch takes the deposit when no batch is suggested.</summary>
        public Guid CreditCardDefaultBatchUserUid { get; set; }
        public DateTime DepositDate { get; set; }
        public Guid DepositMacroUid { get; set; }
        public Guid PaymentTypeUid { get; set; }
        public string ReferenceNumber { get; set; }
        public Guid SuggestedARBatchUid { get; set; }
        public Guid TargetFinancialCenterUid { get; set; }
        public Guid WhoPaidInsuranceCarrierUid { get; set; }
    }
}
