using System;

namespace FrameworkBO.Util.CreditCard
{
    public class AccountHolderDetailResponseType
    {
        public string CardNameDralano { get; set; }
        public string PaymentTypeUid { get; set; }
    }
}
