/*
 * Request body carrying the one service-call identifier to look up.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetCreditCardServiceCallRequestType
    {
        public string CreditCardServiceCallUid { get; set; }
    }
}
