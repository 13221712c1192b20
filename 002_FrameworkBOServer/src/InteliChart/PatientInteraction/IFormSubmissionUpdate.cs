/*
 * Update takes a FormSubmission and returns a bool. SendFormRequestToInteliChart takes a SecureId
 * and returns bytes wrapped in a CommandResult.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Models.Forms;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface IFormSubmissionUpdate
    {
        bool Update(FormSubmission formSubmission);

        CommandResult<byte[]> SendFormRequestToInteliChart(SecureId id);
    }
}
