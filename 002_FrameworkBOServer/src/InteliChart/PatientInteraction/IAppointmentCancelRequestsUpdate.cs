/*
 * Applies an IcMessageDto update using an ObjectContext and a PayloadContext, and reports through
 * a non-generic CommandResult.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Models;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface IAppointmentCancelRequestsUpdate
    {
        CommandResult Update(ObjectContext objectContext, PayloadContext payloadContext, IcMessageDto updateDto);
    }
}
