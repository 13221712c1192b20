namespace AppService.Core.Models.FindControl
{
    public class FindControlBehaviorSecurityDto
    {
        public object SecurityPermissions { get; set; }
        public object SecurityUserGroups { get; set; }
    }
}
