/*
 * Turns on the email provider's event notifications by sending one patch request that enables a
 * single fixed receive endpoint, then reports whether the provider accepted it.
 */
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses;
using FrameworkBO.Server.Email.Providers.SendGrid.Interfaces;
using cyviRix.Framework.Reporting;

namespace FrameworkBO.Server.Email
{
    public class EmailEventService : IEmailEventService
    {
        private readonly IEventService _sendGridEventService;

        public EmailEventService(IEventService sendGridEventService)
        {
            _sendGridEventService = sendGridEventService;
        }

        public bool ActivateEmailProviderEvents(WorkflowLog workflowLog = null)
        {
            var content = new EventContent();
            content.SetEnabled("https://integration.example/sendgrid/receive/", true);
            // Only the IsSuccess flag of the patch result reaches the caller, so any error detail
            // from the provider stops here.
            return _sendGridEventService.Patch(content, workflowLog).Result.IsSuccess;
        }
    }
}
