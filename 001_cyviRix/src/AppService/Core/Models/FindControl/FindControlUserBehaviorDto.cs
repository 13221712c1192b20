namespace AppService.Core.Models.FindControl
{
    public class FindControlUserBehaviorDto
    {
        public object ColumnsConfig { get; set; }
    }
}
