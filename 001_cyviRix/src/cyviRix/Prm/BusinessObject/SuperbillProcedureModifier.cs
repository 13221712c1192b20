using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SuperbillProcedureModifier : EntityObject
    {
        public Guid ProcedureModifierUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListProcedureModifier ProcedureModifier { get { return GetRelatedObject<ListProcedureModifier>("ProcedureModifierUid"); } set { SetRelatedObject("ProcedureModifierUid", value); } }
    }
}
