/*
 * Request naming the responsible party whose pending payments are listed.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetPendingPaymentsRequestType
    {
        public string AccountResponsiblePartyUid { get; set; }
    }
}
