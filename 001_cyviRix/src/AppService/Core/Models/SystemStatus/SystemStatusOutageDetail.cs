/*
 * Pairs outage text with a SystemStatusOutageType level.
 */
namespace AppService.Core.Models.SystemStatus
{
    public class SystemStatusOutageDetail
    {
        public SystemStatusOutageType OutageStatusLevel { get; set; }
        public string Text { get; set; }
    }
}
