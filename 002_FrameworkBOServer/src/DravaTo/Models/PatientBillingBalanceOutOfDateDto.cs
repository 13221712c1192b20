/*
 * Data holder for one account's billing balance: account and person ids, account number, and the
 * current balance with an optional balance date. It also carries the facility, the last payment
 * and the patient name.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class PatientBillingBalanceOutOfDateDto
    {
        public Guid AccountUid { get; set; }
        public Guid PersonUid { get; set; }
        public string AccountNumber { get; set; }
        public decimal CurrentBalance { get; set; }
        public DateTime? CurrentBalanceDate { get; set; }
        public string FacilityBillingName { get; set; }
        public string AccountDescription { get; set; }
        public string AccountType { get; set; }
        public DateTime LastPayment { get; set; }
        public Guid AccountResponsiblePartyUid { get; set; }
        public string PatientName { get; set; }
    }
}
