/*
 * Concrete transaction history entity over CreditCardTransactionHistoryBase, adding no members,
 * with a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class CreditCardTransactionHistory : CreditCardTransactionHistoryBase
    {
    }

    public class CreditCardTransactionHistoryFactory : ObjectFactory<CreditCardTransactionHistory>
    {
        public CreditCardTransactionHistoryFactory(ObjectContext context) : base(context) { }
    }
}
