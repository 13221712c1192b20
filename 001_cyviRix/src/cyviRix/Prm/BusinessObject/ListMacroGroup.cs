/*
 * Maps a macro group row through the EntityObject base, with a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMacroGroup : EntityObject
    {
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid MacroGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A read-only list of RelMacroGroupSecurity rows related through the MacroGroupUid column;
        /// with no setter, the list can be read through this property but never replaced.
        /// </summary>
        public IEntityObjectList<RelMacroGroupSecurity> RelMacroGroupSecurityMacroGroup { get { return GetRelatedObjects<RelMacroGroupSecurity>("MacroGroupUid"); } }
        /// <summary>
        /// A short rather than a bool; no meaning is given to its values here.
        /// </summary>
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
    }

    public class ListMacroGroupFactory : ObjectFactory<ListMacroGroup>
    {
        public ListMacroGroupFactory(ObjectContext context) : base(context) { }
    }
}
