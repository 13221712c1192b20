/*
 * SMS sending contract with two asynchronous SendSMS overloads, both taking a callback definition.
 * One takes raw from, to and message strings and returns the HTTP response; the other takes an
 * SMSMessage and returns an SMSSendResponse. The credentials are settable, and licensing, setup
 * and activation are each queried separately.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Util.SMSServices;
using System.Net.Http;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Util.Notifications.Twilio
{
    using SMSMessage = cyviRix.FrameworkBO.Util.SMSServices.SMSMessage;
	public interface ISMSService
	{
		Task<HttpResponseMessage> SendSMS(string from, string to, string msg, NotificationEventCallbackDefinition notificationEventCallbackDefinition);
		Task<SMSSendResponse> SendSMS(SMSMessage sms, NotificationEventCallbackDefinition notificationEventCallbackDefinition);
		
		string AuthKey { get; set; }

		string AccountID { get; set; }

		bool GetIsLicensed();
		bool GetIsSetup();
		bool GetIsActivated();
	}
}
