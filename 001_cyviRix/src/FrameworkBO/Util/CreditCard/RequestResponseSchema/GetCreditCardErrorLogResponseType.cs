/*
 * Wraps CreditCardErrorLogResponseType rows with a separately set NumRecords.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetCreditCardErrorLogResponseType
    {
        public CreditCardErrorLogResponseType[] CreditCardErrorLog { get; set; }
        public int NumRecords { get; set; }
    }
}
