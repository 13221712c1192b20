/*
 * Carries a single ErrorLogUid string as the only request value.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetCreditCardErrorLogRequestType
    {
        public string ErrorLogUid { get; set; }
    }
}
