/*
 * Links a user to a macro group. Only MacroGroupUid is exposed here, and a factory bound to an
 * ObjectContext builds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelMacroGroupUser : EntityObject
    {
        public Guid MacroGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelMacroGroupUserFactory : ObjectFactory<RelMacroGroupUser>
    {
        public RelMacroGroupUserFactory(ObjectContext context) : base(context) { }
    }
}
