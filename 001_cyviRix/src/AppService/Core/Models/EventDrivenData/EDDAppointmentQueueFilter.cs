namespace AppService.Core.Models.EventDrivenData
{
    public class EDDAppointmentQueueFilter
    {
    }
}
