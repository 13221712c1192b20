/*
 * Maps a superbill aggregate view row with its superbill key and unassigned liability balance,
 * with a factory for querying it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AR_ViewSuperbillAggregate : EntityObject
    {
        /// <summary>
        /// Reads and writes the same named value as UnAssignedLiabilityBalance, typed as nullable
        /// so that an absent balance reads as null.
        /// </summary>
        public decimal? UnAssignedLiabilityBalanceNull { get { return GetValue<decimal?>("UnAssignedLiabilityBalance"); } set { SetValue(value, "UnAssignedLiabilityBalance"); } }
        public decimal UnAssignedLiabilityBalance { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public Guid SuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class AR_ViewSuperbillAggregateFactory : ObjectFactory<AR_ViewSuperbillAggregate>
    {
        public AR_ViewSuperbillAggregateFactory(ObjectContext context) : base(context) { }
    }
}
