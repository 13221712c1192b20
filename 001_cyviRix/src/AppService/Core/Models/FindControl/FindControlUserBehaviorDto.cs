/*
 * Wraps a user's own column settings for a find control.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlUserBehaviorDto
    {
        public FindControlUserColumnsConfigDto ColumnsConfig { get; set; }
    }
}
