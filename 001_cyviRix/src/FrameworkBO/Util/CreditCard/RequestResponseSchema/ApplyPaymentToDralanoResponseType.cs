/*
 * Response whose only content is a DepositUid string, null when unset.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ApplyPaymentToDralanoResponseType
    {
        public string DepositUid { get; set; }
    }
}
