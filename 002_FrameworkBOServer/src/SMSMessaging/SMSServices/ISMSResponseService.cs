/*
 * Declares SMS response handling. It builds a callback definition from Aqn and Args, and has two
 * Process overloads: one takes a status typed as EmailStatusEnum, the other a response body text.
 */
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.SMSMessaging.SMSServices
{
    public interface ISMSResponseService
    {
        NotificationEventCallbackDefinition SetNotification(string Aqn, string Args);
        bool Process(string Aqn, string Args, string Recipient, EmailStatusEnum smsStatus);
        bool Process(string Aqn, string Args, string Recipient, string ResponseBodyText);
    }
}
