/*
 * Gives a user group or a user rights on a macro group: flags for creating, changing and deleting,
 * plus a system-lock flag and a user-defined flag. A factory bound to an ObjectContext builds
 * these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Names MacroGroupSecurityUid as this row's key, rather than any of its other Guid columns.
    /// </summary>
    [PrimaryKey("MacroGroupSecurityUid")]
    public class RelMacroGroupSecurity : EntityObject
    {
        public bool DeleteAllowed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsLockedBySystem { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid MacroGroupSecurityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MacroGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool ModifyAllowed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool NewAllowed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool UserDefined { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// UserGroupUid and UserUid are both kept on the row, and the shown code does not require
        /// either one to be set.
        /// </summary>
        public Guid UserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelMacroGroupSecurityFactory : ObjectFactory<RelMacroGroupSecurity>
    {
        public RelMacroGroupSecurityFactory(ObjectContext context) : base(context) { }
    }
}
