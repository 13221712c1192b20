/*
 * Login data: a content string and an int timeout duration.
 */
namespace AppService.Core.Models.HomeDashboard
{
    public class OptimizeRxLoginDto
    {
        public string Content { get; set; }
        public int DurationTimeout { get; set; }
    }
}
