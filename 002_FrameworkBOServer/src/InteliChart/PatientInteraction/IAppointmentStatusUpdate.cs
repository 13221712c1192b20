/*
 * Takes an IcAppointmentStatusUpdateDto with an ObjectContext and a PayloadContext, and returns a
 * bare bool rather than a CommandResult.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Models;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    // Patient START eHealth
    public interface IAppointmentStatusUpdate
    {
        bool Update(ObjectContext objectContext, PayloadContext payloadContext, IcAppointmentStatusUpdateDto updateDto);
    }
}
