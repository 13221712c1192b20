/*
 * Declares one operation that activates the email provider's event handling and reports the
 * outcome as a bool. Its WorkflowLog is optional and defaults to null, so callers without a log
 * may omit it.
 */
using AppService.Core.Models;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Framework.Reporting;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.Email.Providers.SendGrid.Models;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses;

using Neo.Core;
using static cyviRix.Prm.BusinessObject.ListRecipient;

namespace FrameworkBO.Server.Email
{
    public interface IEmailEventService
    {
        bool ActivateEmailProviderEvents(WorkflowLog workflowLog = null);
    }
}
