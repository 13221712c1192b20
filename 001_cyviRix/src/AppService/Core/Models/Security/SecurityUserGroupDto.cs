/*
 * Per-action selection flags for one user or user group, keyed by UserOrUserGroupId, alongside a
 * string SecurityUserGroupId. The flags follow SecurityPermissionsDto, except that create appears
 * here as IsNewSelected and there is no user-defined-only flag.
 */
using System;

namespace AppService.Core.Models.Security
{
    public class SecurityUserGroupDto
    {
        public bool IsAllowSelected { get; set; }
        public bool IsCompleteSelected { get; set; }
        public bool IsDeleteSelected { get; set; }
        public bool IsEveryoneFiltersSelected { get; set; }
        public bool IsModifySelected { get; set; }
        public bool IsNewSelected { get; set; }
        public bool IsOverrideSelected { get; set; }
        public bool IsReadOnlySelected { get; set; }
        public bool IsSelectSelected { get; set; }
        public bool IsWarnSelected { get; set; }
        public string SecurityUserGroupId { get; set; }
        public Guid UserOrUserGroupId { get; set; }
    }
}
