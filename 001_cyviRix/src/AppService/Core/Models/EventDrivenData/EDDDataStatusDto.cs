namespace AppService.Core.Models.EventDrivenData
{
    public class EDDDataStatusDto
    {
    }
}
