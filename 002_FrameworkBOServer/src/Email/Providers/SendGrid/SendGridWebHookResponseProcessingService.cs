/*
 * Handles one incoming SendGrid webhook payload string. For each call, Process builds a new
 * SendGridWebHookResponse from the email tracking service, the unsubscribe group repository and
 * the raw payload, then runs that object's own Process. It returns the processed object to the
 * caller.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.SendGrid.Interfaces;
using ISendGridWebHookResponse = cyviRix.FrameworkBO.Services.Email.SendGrid.ISendGridWebHookResponse;

namespace FrameworkBO.Server.Email.Providers.SendGrid
{
    using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid;

    public class SendGridWebHookResponseProcessingService : ISendGridWebHookResponseProcessingService
    {
        private readonly IEmailTrackingService _emailTrackingService;
        private readonly IEmailUnsubscribeGroupRepository _emailUnsubscribeGroupRepository;
        public SendGridWebHookResponseProcessingService(
            IEmailTrackingService emailTrackingService
            , IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository
        )
        {
            _emailTrackingService = emailTrackingService;
            _emailUnsubscribeGroupRepository = emailUnsubscribeGroupRepository;
        }
        public ISendGridWebHookResponse Process(string sendGridWebHookResponse)
        {
            // A new instance is created for each payload, so no state from parsing is shared
            // between webhook calls.
            var better = new SendGridWebHookResponse(_emailTrackingService
                , _emailUnsubscribeGroupRepository
            , sendGridWebHookResponse);
            // The object is processed before it is returned, so callers receive it after
            // processing has run.
            better.Process();
            return better;
        }
    }
}
