/*
 * Declares the contracts for SMS messaging: licensing and setup checks, integration-partner
 * account and number data, sending, parsing provider responses, and recording history.
 * ISMSResponseProcessor turns a raw request or JSON body into an SMSReplyResponse or
 * SMSSendResponse, which are exactly the types the reply and send history repositories take in
 * their Consume methods.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Util.SMSServices;
using cyviRix.FrameworkBO.Util.Notifications.Twilio;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Services.SMSMessaging.Interfaces
{
	public interface ISMSConfigurationService
	{
		string NorsaviaClientId { get; }
		string ApiKey { get; }
		bool IsSMSServiceLicensed();
		string AccountID { get; }
		string RegistrationCustomerNumber();
		bool CreateMailboxes(Guid integrationPartnerUid);
	}

	public interface ISMSIntegrationPartnerRepository
	{
		string AccountID { get; }
		string PhoneNumber { get; }
		string ShortCode { get; }
	}

	public interface ISMSReplyHistoryRepository
	{
		bool ConsumeSMSReply(SMSReplyResponse smsReplyResponse);
		Guid? CreateSMSReplyHistory();
	}

	public interface ISMSResponseProcessor
	{
		SMSReplyResponse ProcessReplyResponse(string requestBody);
		SMSSendResponse ProcessSendResponse(string jsonBody);
	}

	public interface ISMSSendHistoryRepository
	{
		/// <summary>
		/// onm defaults to null, so a caller without a notification callback definition can omit
		/// it.
		/// </summary>
		bool ConsumeSMSHistory(SMSSendResponse smsSendResponse, NotificationEventCallbackDefinition onm = null);
		Guid? CreateSMSHistory();
	}

	public interface ISMSService
	{
		/// <summary>
		/// One overload takes raw from, to and text and returns the HTTP response; the other takes
		/// an SMSMessage and yields a parsed SMSSendResponse.
		/// </summary>
		Task<HttpResponseMessage> SendSMS(string from, string to, string msg, NotificationEventCallbackDefinition notificationEventCallbackDefinition);
		Task<SMSSendResponse> SendSMS(SMSMessage sms, NotificationEventCallbackDefinition notificationEventCallbackDefinition);
		string AuthKey { get; set; }
		string AccountID { get; set; }
		bool GetIsLicensed();
		bool GetIsSetup();
		bool GetIsActivated();
		bool AddLicenseKey(string license);
		string EncodeTo64(string toEncode);
		string DecodeFrom64(string encodedData);
	}
}
