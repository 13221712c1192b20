using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ConsentAnnualResponseType
    {
        public string RespPartyFirstName { get; set; }
        public string RespPartyLastName { get; set; }
    }
}
