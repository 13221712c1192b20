/*
 * Holds a behavior's security data: untyped permissions and a sequence of security user groups.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlBehaviorSecurityDto
    {
        public object SecurityPermissions { get; set; }
        public System.Collections.Generic.IEnumerable<AppService.Core.Models.Security.SecurityUserGroupDto> SecurityUserGroups { get; set; }
    }
}
