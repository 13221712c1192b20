namespace AppService.Core.Models.SystemStatus
{
    public class SystemStatusOutageDto
    {
    }
}
