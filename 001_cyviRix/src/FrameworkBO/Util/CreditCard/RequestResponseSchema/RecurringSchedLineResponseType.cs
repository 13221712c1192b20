using System;

namespace FrameworkBO.Util.CreditCard
{
    public class RecurringSchedLineResponseType
    {
        public string DepositReferenceNumber { get; set; }
        public string DepositUid { get; set; }
        public string RespPartyFirstName { get; set; }
        public string RespPartyLastName { get; set; }
    }
}
