/*
 * Exposes only the Guid key of a reimbursement policy row, and declares no factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListReimbursementPolicy : EntityObject
    {
        public Guid ListReimbursementPolicyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
