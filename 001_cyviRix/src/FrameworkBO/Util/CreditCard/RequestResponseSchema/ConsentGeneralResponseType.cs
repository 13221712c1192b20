using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ConsentGeneralResponseType
    {
        public string RespPartyFirstName { get; set; }
        public string RespPartyLastName { get; set; }
    }
}
