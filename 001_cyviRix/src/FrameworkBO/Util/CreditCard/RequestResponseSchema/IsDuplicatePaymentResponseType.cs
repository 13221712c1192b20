using System;

namespace FrameworkBO.Util.CreditCard
{
    public class IsDuplicatePaymentResponseType
    {
        public string Result { get; set; }
    }
}
