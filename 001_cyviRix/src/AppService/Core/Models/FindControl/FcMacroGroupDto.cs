/*
 * Describes a macro group and its security rows, where each RelMacroGroupSecurityDto gives one
 * user or user group its new, modify and delete rights on the group. The uids in those rows are
 * strings, while the group's own Id is a Guid.
 */
using System;

namespace AppService.Core.Models.FindControl
{
    public class FcMacroGroupDto
    {
        public class RelMacroGroupSecurityDto
        {
            public string MacroGroupSecurityUid { get; set; }
            public string MacroGroupUid { get; set; }
            /// <summary>The user group's uid, or the user's when the row is for a user.</summary>
            public string UserOrUserGroupUid { get; set; }
            public bool NewAllowed { get; set; }
            public bool ModifyAllowed { get; set; }
            public bool DeleteAllowed { get; set; }
            /// <summary>
            /// IsLockedBySystem and UserDefined are stored per row, and nothing here enforces them.
            /// </summary>
            public bool IsLockedBySystem { get; set; }
            public bool UserDefined { get; set; }
        }

        public string ExternalID { get; set; }
        public Guid Id { get; set; }
        public bool Inactive { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// No initializer, so the list stays null until assigned.
        /// </summary>
        public System.Collections.Generic.List<RelMacroGroupSecurityDto> RelMacroGroupSecurityList { get; set; }
    }
}
