/*
 * Concrete settle-log entity that adds nothing to CreditCardBatchSettleLogBase, with a factory
 * bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class CreditCardBatchSettleLog : CreditCardBatchSettleLogBase
    {
    }

    public class CreditCardBatchSettleLogFactory : ObjectFactory<CreditCardBatchSettleLog>
    {
        public CreditCardBatchSettleLogFactory(ObjectContext context) : base(context) { }
    }
}
