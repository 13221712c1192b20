/*
 * Request data for a card transaction void, naming the deposit it applies to.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class TransactionVoidRequestType
    {
        public string DepositUid { get; set; }
    }
}
