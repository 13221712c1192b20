namespace AppService.Core.Models.Appointments
{
    public class ScheduleTypes
    {
    }
}
