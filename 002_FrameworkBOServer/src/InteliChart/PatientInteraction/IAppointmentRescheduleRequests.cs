/*
 * Same signature as IAppointmentCancelRequestsUpdate.Update: ObjectContext, PayloadContext and
 * IcMessageDto in, CommandResult out.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Models;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface IAppointmentRescheduleRequests
    {
        CommandResult Update(ObjectContext objectContext, PayloadContext payloadContext, IcMessageDto updateDto);
    }
}
