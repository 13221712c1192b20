/*
 * Declares a converter that turns an appointment request DTO, together with its object and payload
 * contexts, into an IcMessageDto.
 */
using FrameworkBO.Server.InteliChart.Models;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction.Appointments
{
    public interface IIcAppointmentRequestToMessageConverter
    {
        IcMessageDto Convert(ObjectContext objectContext, PayloadContext payloadContext, AppointmentRequestDto appointmentRequest);
    }
}
