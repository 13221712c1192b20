/*
 * Declares applying a polled intake event DTO within the given contexts and reporting a bool
 * outcome.
 */
using FrameworkBO.Server.InteliChart.Models;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface IPatientIntakeEventUpdate
    {
        bool Update(ObjectContext objectContext, PayloadContext payloadContext, IcPollIntakeEventDto updateDto);
    }
}
