/*
 * Response holding the service-call records found, with a separate NumRecords count.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetCreditCardServiceCallResponseType
    {
        public CreditCardServiceCallResponseType[] CreditCardServiceCall { get; set; }
        public int NumRecords { get; set; }
    }
}
