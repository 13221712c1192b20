/*
 * Login data: a content string and an int timeout duration.
 */
namespace AppService.Core.Models.HomeDashboard
{
    public class CollectiveRxLoginDto
    {
        public string content { get; set; }
        public int durationTimeout { get; set; }
    }
}
