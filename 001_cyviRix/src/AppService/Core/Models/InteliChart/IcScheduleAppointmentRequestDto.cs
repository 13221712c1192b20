namespace AppService.Core.Models.InteliChart
{
    public class IcScheduleAppointmentRequestDto
    {
    }
}
