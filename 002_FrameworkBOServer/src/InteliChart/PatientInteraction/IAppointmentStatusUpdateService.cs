/*
 * Takes the same DTO as IAppointmentStatusUpdate, but needs no PayloadContext and returns a
 * CommandResult instead of a bool.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Models;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    // Patient START or STOP eHealth
    public interface IAppointmentStatusUpdateService
    {
        CommandResult Update(ObjectContext objectContext, IcAppointmentStatusUpdateDto updateDto);
    }
}
