/*
 * Declares appointment scheduling that wraps its response DTO in a CommandResult, so the
 * validation outcome and the data come back together.
 */
using AppService.Core.Models.InteliChart;
using AppService.Frameworks.Validation;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface IScheduleAppointmentService
    {
        CommandResult<IcScheduleAppointmentResponseDto> ScheduleAppointment(IcScheduleAppointmentRequestDto scheduleAptRequestDto);
    }
}
