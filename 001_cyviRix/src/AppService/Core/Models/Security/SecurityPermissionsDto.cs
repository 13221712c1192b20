/*
 * Per-action booleans for one named permission, optionally tied to an object uid. Each flag is
 * independent and all default to false. Nothing here enforces links between them, for example that
 * IsModifyAllowed implies IsSelectAllowed.
 */
using System;

namespace AppService.Core.Models.Security
{
    public class SecurityPermissionsDto
    {
        public bool IsAllowed { get; set; }
        public bool IsCompleteAllowed { get; set; }
        public bool IsCreateAllowed { get; set; }
        public bool IsDeleteAllowed { get; set; }
        public bool IsEveryoneFiltersAllowed { get; set; }
        public bool IsModifyAllowed { get; set; }
        public bool IsOverrideAllowed { get; set; }
        public bool IsReadOnlyAllowed { get; set; }
        public bool IsSelectAllowed { get; set; }
        public bool IsUserDefinedOnlyAllowed { get; set; }
        public bool IsWarnAllowed { get; set; }
        public Guid? ObjectUid { get; set; }
        public string PermissionName { get; set; }
    }
}
