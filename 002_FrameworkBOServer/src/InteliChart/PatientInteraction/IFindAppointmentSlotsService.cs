/*
 * Searches for slots with a request DTO and returns a response DTO in a CommandResult. It also
 * checks one schedule request for availability, returning CommandResult<bool>.
 */
using AppService.Core.Models.InteliChart;
using AppService.Frameworks.Validation;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface IFindAppointmentSlotsService
    {
        CommandResult<IcSearchAppointmentSlotsResponseDto> FindAppointmentSlots(IcSearchAppointmentSlotsRequestDto searchAppointmentSlotsRequestDto);
        CommandResult<bool> AppointmentSlotAvailable(IcScheduleAppointmentRequestDto scheduleLiveAptRequestDto);
    }
}
