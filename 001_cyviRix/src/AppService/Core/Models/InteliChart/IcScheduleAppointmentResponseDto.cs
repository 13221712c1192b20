namespace AppService.Core.Models.InteliChart
{
    public class IcScheduleAppointmentResponseDto
    {
    }
}
