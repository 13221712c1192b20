using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ConsentExpiringResponseType
    {
        public string RespPartyFirstName { get; set; }
        public string RespPartyLastName { get; set; }
    }
}
