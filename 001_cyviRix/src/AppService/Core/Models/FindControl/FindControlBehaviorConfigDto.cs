using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Models.FindControl
{
    public class FindControlBehaviorConfigDto
    {
        public ListFindControlBehavior FindControlBehavior { get; set; }
        public object FindControlBehaviorSecurity { get; set; }
    }
}
