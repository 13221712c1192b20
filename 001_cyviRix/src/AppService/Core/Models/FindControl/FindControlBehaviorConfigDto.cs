/*
 * Pairs one find-control behavior record with its security settings in a single object.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlBehaviorConfigDto
    {
        public FindControlBehaviorDto FindControlBehavior { get; set; }
        public FindControlBehaviorSecurityDto FindControlBehaviorSecurity { get; set; }
    }
}
