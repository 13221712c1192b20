/*
 * Sends an SMS by wrapping a Twilio message request in a RequestDto and handing it to a
 * NorsaviaService rather than calling Twilio itself. Credentials arrive through the AuthKey
 * setter, whose AddLicenseKey call decodes a Basic credential into the account ID, token and key.
 * They must be set before a send, because BuildRequestDto reads them for the resource URL and the
 * Authorization header. Each public send overload clears the pairs list, adds To, From and Body,
 * then calls SendSMS(SMSMessage), which copies the message's client, patient and phone identifiers
 * onto the DTO. pairs is instance state rebuilt by every send, while the NorsaviaService is static
 * and shared by all instances.
 */
using AppService.Core.Models.NotificationService;
using FrameworkBO.MobileNeo;
using FrameworkBO.Util.Norsavia;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Util.SMSServices;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Util.Notifications.Twilio

{
    using SMSMessage = cyviRix.FrameworkBO.Util.SMSServices.SMSMessage;
    public class SMSService : ISMSService, Services.SMSMessaging.Interfaces.ISMSService

    {
        private string _accountId;
         private string _AuthToken;
         private string _AuthKey;
        /// <summary>
        /// Created on the first send and then reused by every SMSService instance in the process.
        /// </summary>
        private static NorsaviaService _norsaviaService;

        /// <summary>
        /// Form fields for the next request. BuildRequestDto encodes whatever the list holds at
        /// that moment, so callers fill it after Clear and before sending.
        /// </summary>
        private List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();

        private readonly SMSServices.ISMSConfigurationService _configuration;

        public SMSService()
        {
            AccountID = null;
        }

        /// <summary>
        /// With the SMS configuration, whose integration engine address (the Twilio transmission's
        /// sync URL) the send posts to instead of the written one.
        /// </summary>
        public SMSService(SMSServices.ISMSConfigurationService configuration) : this()
        {
            _configuration = configuration;
        }
        public string AccountID
        {
            get
            {
                return _accountId;
            }
            set
            {
                _accountId = value;
            }
        }
        private string AuthToken
        {
            get { return _AuthToken; }
        }
  
        /// <summary>
        /// Setting the key can do more than store it: AddLicenseKey may also set the account ID and
        /// token, or replace the key with a re-encoded one.
        /// </summary>
        public string AuthKey
        {
            get
            {
                return _AuthKey;
            }

            set
            {
                AddLicenseKey(value);
            }
        }

        /// <summary>
        /// Built from the current account ID each time it is read, so changing AccountID changes
        /// the resource of the next request.
        /// </summary>
        private string twilioSendSMSURL { get { return String.Format("https://api.twilio.com/2010-04-01/Accounts/{0}/Messages.json", _accountId); } }

        public void AddPair(string parameter, string value)
        {
            pairs.Add(new KeyValuePair<string, string>(parameter, value));
        }

        public void RemovePair(string parameter)
        {
        }

        public void Clear()
        {
            pairs.Clear();
        }

        /// <summary>
        /// Adds the "Basic " scheme only when it is missing: "abc=" becomes "Basic abc=", while
        /// "Basic abc=" is kept. A null authorization throws here because StartsWith is called on
        /// it.
        /// </summary>
        private List<KeyValuePair<string, string>> GetHeaders(string authorization, string contentType)
        {

            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
            if (!authorization.StartsWith("Basic "))
            {
                authorization = "Basic " + authorization;
            }
            headers.Add(new KeyValuePair<string, string>("Authorization", authorization));
            headers.Add(new KeyValuePair<string, string>("Content-Type",  contentType));
            return headers;

        }
        /// <summary>
        /// The pairs are URL-form-encoded and read back synchronously as the DTO body. For example,
        /// To "+1..." becomes "To=%2B1...", Body "hi there" becomes "Body=hi+there", and fields are
        /// joined with "&amp;".
        /// </summary>
        public RequestDto BuildRequestDto()
        {
            RequestDto requestDto = new RequestDto();
            var byteArray = System.Text.Encoding.ASCII.GetBytes(String.Format("{0}:{1}", _accountId, AuthToken));
           
            FormUrlEncodedContent httpContent = new FormUrlEncodedContent(pairs);
            string body =  httpContent.ReadAsStringAsync().Result;
            httpContent.Headers.ContentType.CharSet = "UTF-8";

            // Target URL, method and service name travel as data in the DTO; no HTTP call to
            // Twilio is made in this method.
            requestDto.Async = true;
            requestDto.Body = body;
            requestDto.Enviroment = "PROD";
            requestDto.Service = "TWILIO";
            requestDto.Resource = twilioSendSMSURL;
            requestDto.Method = "POST";
            // The header uses AuthKey as stored, not the account ID and token, so it reflects any
            // rewrite made by AddLicenseKey.
            requestDto.Headers = GetHeaders(AuthKey, "application/x-www-form-urlencoded");
            return requestDto;

        }
        public async Task<HttpResponseMessage> SendSMSxxx(string from, string to, string msg)
        {
            Clear();
            SMSMessage prms = new SMSMessage();
            AddPair("To", prms.SanitizePhoneToE164(to));
            AddPair("From", prms.SanitizePhoneToE164(from));
            AddPair("Body", msg);
            SMSMessage sms = new SMSMessage();
            HttpResponseMessage resp = await SendSMS(sms);
            return resp;
        }
      
        /// <summary>
        /// Relies on pairs already holding the form fields. The SMSMessage only supplies the
        /// client, patient and phone identifiers copied onto the DTO.
        /// </summary>
        public async Task<HttpResponseMessage> SendSMS(SMSMessage sms)
        {
            RequestDto requestDto = BuildRequestDto();
            requestDto.ClientId = sms.ClientId; ;
            requestDto.NorsaviaClientId = sms.NorsaviaClientId;
            requestDto.PhoneNumber = sms.To;
            requestDto.PatientUid = sms.PatientUid;

            NorsaviaService csServ = GetNorsaviaServeService();
            // A null configuration, or an empty sync URL in it, selects the built-in fallback
            // endpoint.
            string url = _configuration?.DralanoVaultSyncUrl;
            HttpResponseMessage result = await
              csServ.SendNorsaviaMessage(requestDto, string.IsNullOrEmpty(url) ? "https://integration-test.example/sms/twilio/sendmessage" : url, "TWILIO", false);
            return result;
            
         }

        private NorsaviaService GetNorsaviaServeService()
        {
            return _norsaviaService ?? 
                (_norsaviaService = new NorsaviaService());
        }

        /// <summary>
        /// ASCII encoding turns every non-ASCII character into '?', so only ASCII text survives a
        /// round trip through these two helpers.
        /// </summary>
        public string EncodeTo64(string toEncode)
        {
            byte[] toEncodeAsBytes = System.Text.Encoding.ASCII.GetBytes(toEncode);
            string returnValue = System.Convert.ToBase64String(toEncodeAsBytes);
            return returnValue;
        }

        public string DecodeFrom64(string encodedData)
        {
            // Throws FormatException when the input is not valid Base64.
            byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedData);
            string returnValue = System.Text.Encoding.ASCII.GetString(encodedDataAsBytes);
            return returnValue;
        }

        /// <summary>
        /// A leading "Basic" and the character after it are cut off, the rest is Base64-decoded,
        /// and the text is split on ':'. Two parts set the token, and also the account ID if none
        /// is set yet. Three parts make the third the account ID and the new key "Basic " + Base64
        /// of the first two: decoded "a:b:c" gives account "c" and key Base64 of "a:b". Any other
        /// count only keeps the stored key. Invalid Base64 throws after _AuthKey was already
        /// stored.
        /// </summary>
        public bool AddLicenseKey(string license)
        {
            _AuthKey = license;
              string data = license;
            if (data.StartsWith("Basic"))
            {
                data = data.Substring(6).Trim();
            }
            data = DecodeFrom64(data);
           
            string[] stringAuth = data.Split(new char[] { ':' });

            switch (stringAuth.Length)
            {
                case 2:
                    {
                        if (String.IsNullOrEmpty(_accountId))
                        {
                            _accountId = stringAuth[0];
                        }
                        _AuthToken = stringAuth[1];
                        break;
                    }

                case 3:
                    {
                        _accountId = stringAuth[2];
                        string tstr = stringAuth[0] + ":" + stringAuth[1];
                        data = EncodeTo64(tstr);
                        _AuthKey = "Basic " + data;
                        break;
                    }
            }

            return true;
        }
        
        /// <summary>
        /// Both numbers are sanitized to E.164 through SMSMessage and used in the message and in
        /// the form fields. The callback definition is not used.
        /// </summary>
        public async Task<HttpResponseMessage> SendSMS(string from, string to, string msg, NotificationEventCallbackDefinition notificationEventCallbackDefinition)
        {
            
            SMSMessage sms = new SMSMessage();
            sms.To = sms.SanitizePhoneToE164(to);
            sms.From = sms.SanitizePhoneToE164(from);
            sms.Body = msg;
            Clear();
            AddPair("To", sms.To);
            AddPair("From", sms.From);
            AddPair("Body", msg);
            HttpResponseMessage result = await SendSMS(sms);
            return result;

        }

        /// <summary>
        /// Only the form fields get sanitized numbers; the message's own From and To stay as given,
        /// so the DTO's PhoneNumber is the raw To. The reply body is read with .Result, which
        /// blocks, and parsed by SMSResponseProcessor into an SMSSendResponse.
        /// </summary>
        public async Task<SMSSendResponse> SendSMS(SMSMessage sms, NotificationEventCallbackDefinition notificationEventCallbackDefinition)
        {
            Clear();
            AddPair("From", sms.SanitizePhoneToE164(sms.From));
            AddPair("To", sms.SanitizePhoneToE164(sms.To));
            AddPair("Body", sms.Body);

            HttpResponseMessage resp = await SendSMS(sms);
            SMSResponseProcessor rp = new SMSResponseProcessor();
            return rp.ProcessSendResponse(resp.Content.ReadAsStringAsync().Result);

        }

        /// <summary>
        /// Activated, licensed and set up all mean the same thing here: both AuthKey and the
        /// account ID are non-empty.
        /// </summary>
        public bool GetIsActivated()
        {
            return GetIsLicensed();
        }

        public bool GetIsLicensed()
        {
            return !(string.IsNullOrEmpty(_AuthKey) || string.IsNullOrEmpty(_accountId));
        }

        public bool GetIsSetup()
        {
            return GetIsLicensed();
        }
    }
}
