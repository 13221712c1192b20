/*
 * One security entry of a macro group for a user group and user by Guid; new, modify and delete
 * permissions are typed object, lock and user-defined are flags.
 */
using System;

namespace AppService.Core.Models.Common
{
    public class MacroGroupSecurityDetail
    {
        public object DeleteAllowed { get; set; }
        public bool IsLockedBySystem { get; set; }
        public Guid MacroGroupSecurityUid { get; set; }
        public Guid MacroGroupUid { get; set; }
        public object ModifyAllowed { get; set; }
        public object NewAllowed { get; set; }
        public bool UserDefined { get; set; }
        public Guid UserGroupUid { get; set; }
        public Guid UserUid { get; set; }
    }
}
