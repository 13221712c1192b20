/*
 * Three flags that say whether new, modify and delete actions are allowed.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlSystemPermissionsDto
    {
        public bool IsDeleteAllowed { get; set; }
        public bool IsModifyAllowed { get; set; }
        public bool IsNewAllowed { get; set; }
    }
}
