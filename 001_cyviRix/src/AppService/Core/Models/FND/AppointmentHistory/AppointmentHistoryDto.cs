namespace AppService.Core.Models.FND.AppointmentHistory
{
    public class AppointmentHistoryDto
    {
    }
}
