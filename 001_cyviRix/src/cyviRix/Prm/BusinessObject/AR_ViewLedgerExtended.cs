/*
 * Maps a ledger view row that exposes only its superbill key, with a factory for querying such
 * rows in a context.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AR_ViewLedgerExtended : EntityObject
    {
        public Guid SuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class AR_ViewLedgerExtendedFactory : ObjectFactory<AR_ViewLedgerExtended>
    {
        public AR_ViewLedgerExtendedFactory(ObjectContext context) : base(context) { }
    }
}
