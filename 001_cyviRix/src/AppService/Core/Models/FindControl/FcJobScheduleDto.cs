/*
 * Identifies a job schedule by its string id only.
 */
namespace AppService.Core.Models.FindControl
{
    public class FcJobScheduleDto
    {
        public string Id { get; set; }
    }
}
