namespace AppService.Core.Models.Appointments.SubTypes
{
    public class AppointmentStatusDto
    {
    }
}
