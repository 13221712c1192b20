/*
 * Declares asynchronous lookups that return a form title string wrapped in a CommandResult. One is
 * keyed by visit and user and takes a displayMetrics flag, the other is keyed by patient.
 */
using System;
using System.Threading.Tasks;
using AppService.Frameworks.Validation;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Services.Visits
{
    public interface IFormTitleService
    {
        Task<CommandResult<string>> GetFormTitleForVisitAsync(ObjectContext objectContext, Guid userUid, Guid visitUid, bool displayMetrics);
        Task<CommandResult<string>> GetFormTitleForPatientAsync(ObjectContext objectContext, Guid patientUid);
    }
}
