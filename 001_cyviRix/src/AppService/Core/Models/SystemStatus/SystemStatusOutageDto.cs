/*
 * Holds outage text alongside an Outage value typed only as object.
 */
namespace AppService.Core.Models.SystemStatus
{
    public class SystemStatusOutageDto
    {
        public object Outage { get; set; }
        public string Text { get; set; }
    }
}
