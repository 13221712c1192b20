/*
 * Bundles initial setup data for a find control: UI behavior, a dynamic flag and system
 * permissions.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlInitDto
    {
        public FindControlUIBehaviorDto FindControlBehavior { get; set; }
        public bool IsDynamic { get; set; }
        public FindControlSystemPermissionsDto SystemPermission { get; set; }
    }
}
