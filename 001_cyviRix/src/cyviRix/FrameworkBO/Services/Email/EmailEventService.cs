/*
 * Turns on provider event delivery: it builds event content marked enabled for a fixed receive
 * endpoint, sends it as a patch through the injected SendGrid event service, and reports whether
 * that request succeeded.
 */
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;

namespace cyviRix.FrameworkBO.Services.Email
{
    public class EmailEventService : IEmailEventService
    {
        private readonly IEventService _sendGridEventService;

        public EmailEventService(IEventService sendGridEventService)
        {
            _sendGridEventService = sendGridEventService;
        }

        public bool ActivateEmailProviderEvents()
        {
            var eventContent = new EventContent();
            eventContent.SetEnabled("https://integration.vendor.example/sendgrid/receive/", true);

            var response = _sendGridEventService.Patch(eventContent);

            // Only the success flag is returned, and the rest of the response is dropped.
            return response.Result.IsSuccess;
        }
    }
}
