/*
 * Turns an Aqn and Args pair into a callback definition. Process handles a recipient's outcome
 * given either an EmailStatusEnum status or response body text.
 */
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Util.SMSServices
{
	public interface ISMSResponseService
	{
		NotificationEventCallbackDefinition SetNotification(string Aqn, string Args);

		bool Process(string Aqn, string Args, string Recipient, EmailStatusEnum smsStatus);

		bool Process(string Aqn, string Args, string Recipient, string ResponseBodyText);
	}
}
