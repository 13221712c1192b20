/*
 * Same shape as IAppointmentCancelRequestsUpdate: ObjectContext, PayloadContext and IcMessageDto
 * in, CommandResult out.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Models;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface IDocumentRequestsUpdate
    {
        CommandResult Update(ObjectContext objectContext, PayloadContext payloadContext, IcMessageDto updateDto);
    }
}
