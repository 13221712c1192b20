/*
 * Parses a raw request body or JSON body string into reply and send response objects.
 */
using cyviRix.FrameworkBO.Util.Notifications.Twilio;

namespace cyviRix.FrameworkBO.Util.SMSServices
{
	public interface ISMSResponseProcessor
	{
		SMSReplyResponse ProcessReplyResponse(string requestBody);
		SMSSendResponse ProcessSendResponse(string jsonBody);
	}
}
