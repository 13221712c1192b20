using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ConsentRecurringResponseType
    {
        public string RespPartyFirstName { get; set; }
        public string RespPartyLastName { get; set; }
    }
}
