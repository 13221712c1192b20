/*
 * Exposes a superbill procedure scrub row that links one superbill procedure to its superbill.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewSuperbillProcedureScrub : EntityObject
    {
        public Guid SuperbillProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
