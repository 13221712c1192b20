namespace AppService.Core.Models.FindControl
{
    public class FindControlUserBehaviorDto
    {
        public FindControlColumnsConfigDto ColumnsConfig { get; set; }
    }
}
