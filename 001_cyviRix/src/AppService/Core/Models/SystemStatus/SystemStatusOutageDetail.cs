namespace AppService.Core.Models.SystemStatus
{
    public class SystemStatusOutageDetail
    {
    }
}
