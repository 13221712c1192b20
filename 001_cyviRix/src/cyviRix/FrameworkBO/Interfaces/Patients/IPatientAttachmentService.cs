/*
 * Fetches a patient's advanced directive as an attachment-group DTO wrapped in a CommandResult.
 */
using AppService.Core.Models.Fnd.Attachments;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Patients
{
    public interface IPatientAttachmentService
    {
        CommandResult<AdvancedDirectiveAttachmentGroupDto> GetPatientAdvancedDirective(ObjectContext oc, Guid patientId);
    }
}
