using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class CreditCardBatchSettleLogBase : EntityObject
    {
        /// <summary>Settlement status codes of the card processor's batch log (its field B).</summary>
        public enum BatchSettleStatus { Approved = 1, Failed = 2 }

        public Guid CreditCardBatchSettleLogUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
