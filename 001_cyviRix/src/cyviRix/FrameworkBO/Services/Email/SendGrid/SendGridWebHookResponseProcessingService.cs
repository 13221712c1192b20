/*
 * Parses one raw SendGrid event string by creating a new SendGridWebHookResponse with the tracking
 * service and unsubscribe group repository, then running its Process before returning it, so
 * callers can read IsValid and the status change request immediately.
 */
using cyviRix.FrameworkBO.Services.Email.SendGrid.Interfaces;

namespace cyviRix.FrameworkBO.Services.Email.SendGrid
{
    public class SendGridWebHookResponseProcessingService : ISendGridWebHookResponseProcessingService
    {
        private readonly IEmailTrackingService _emailTrackingService;

        private readonly Repositories.Interfaces.IEmailUnsubscribeGroupRepository _emailUnsubscribeGroupRepository;

        public SendGridWebHookResponseProcessingService(IEmailTrackingService emailTrackingService,
            Repositories.Interfaces.IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository)
        {
            _emailTrackingService = emailTrackingService;
            _emailUnsubscribeGroupRepository = emailUnsubscribeGroupRepository;
        }

        public ISendGridWebHookResponse Process(string sendGridWebHookResponse)
        {
            var instance = new SendGridWebHookResponse(_emailTrackingService,
                _emailUnsubscribeGroupRepository, sendGridWebHookResponse);

            instance.Process();

            return instance;
        }
    }
}
