/*
 * Data returned after a payment is created: the deposit, responsible party, appointment and
 * optional visit ids, the applied date and the party's name.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class CreatePaymentResponse
    {
        public Guid DepositUid { get; set; }
        public Guid AccountResponsiblePartyUid { get; set; }
        public Guid AppointmentUid { get; set; }
        public DateTime AppliedDate { get; set; }
        public Guid? VisitUid { get; set; }
        public string AccountResponsiblePartyName { get; set; }
    }
}
