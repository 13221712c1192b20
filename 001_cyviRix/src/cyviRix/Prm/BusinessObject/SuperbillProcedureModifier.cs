/*
 * Links one procedure line to one listed procedure modifier through two keys, ProcedureModifierUid
 * for the modifier and SuperbillProcedureUid for the line, and can clone itself into another
 * context.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.Collections.Generic;

namespace cyviRix.Prm.BusinessObject
{
    public class SuperbillProcedureModifier : EntityObject
    {
        public Guid ProcedureModifierUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListProcedureModifier ProcedureModifier { get { return GetRelatedObject<ListProcedureModifier>("ProcedureModifierUid"); } set { SetRelatedObject("ProcedureModifierUid", value); } }

        /// <summary>
        /// This key is what SuperbillProcedure's modifier list filters on, so a clone keeps
        /// pointing at the same line unless values gives it a new SuperbillProcedureUid.
        /// </summary>
        public Guid SuperbillProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>A new modifier row in the context with this row's values (but its key), then the values given.</summary>
        public SuperbillProcedureModifier Clone(ObjectContext context, Dictionary<string, object> values)
        {
            return EntityCopy.Clone(this, context, values);
        }
    }

    public class SuperbillProcedureModifierFactory : ObjectFactory<SuperbillProcedureModifier>
    {
        public SuperbillProcedureModifierFactory(ObjectContext context) : base(context) { }
    }
}
