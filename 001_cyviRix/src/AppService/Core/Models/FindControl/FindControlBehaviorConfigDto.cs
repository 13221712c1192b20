namespace AppService.Core.Models.FindControl
{
    public class FindControlBehaviorConfigDto
    {
        public object FindControlBehavior { get; set; }
        public object FindControlBehaviorSecurity { get; set; }
    }
}
