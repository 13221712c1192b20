/*
 * Sends an SMS straight to Twilio's Messages endpoint with HttpClient, posting the collected form
 * pairs under a Basic header built from the account ID and token. The AuthKey setter decodes a
 * Basic credential into that account ID and token, which every send then reads for its URL and
 * header. Both public send overloads clear the pairs, add To, From and Body, and call the
 * parameterless SendSMS. The SMSMessage overload also parses the reply into an SMSSendResponse.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Util.Notifications.Twilio;
using cyviRix.FrameworkBO.Util.SMSServices;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Util.Notifications.Twilio

{
    using SMSMessage = cyviRix.FrameworkBO.Util.SMSServices.SMSMessage;
    public class SMSServiceDirect : ISMSService
    {
        private string _accountId;
         private string _AuthToken;
         private string _AuthKey;
        
        private List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
        public SMSServiceDirect()
        {

        }

        /// <summary>
        /// Write-only counterpart of AccountID below; both set the same field.
        /// </summary>
        public string AccountId
        {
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
        /// Overwrites both the account ID and the token from the decoded "account:token" text, so
        /// Base64 of "AC1:tok" gives account "AC1" and token "tok". Decoding uses UTF-8 here, not
        /// the ASCII used in SMSService. Text with no colon has one part, so reading stringAuth[1]
        /// throws IndexOutOfRangeException; with extra colons only the first two parts are used.
        /// Invalid Base64 throws after _AuthKey was stored.
        /// </summary>
        public string AuthKey
        {
            get
            {
                return _AuthKey;
            }

            set
            {
                _AuthKey = value;
                string data = value;
                if (data.StartsWith("Basic"))
                {
                    data = data.Substring(6).Trim();
                }
                byte[] newBytes = Convert.FromBase64String(data);
                data = System.Text.Encoding.UTF8.GetString(newBytes);
                string[] stringAuth = data.Split(new char[] { ':' });
                _accountId = stringAuth[0];
                _AuthToken = stringAuth[1];
            }
        }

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

        private List<KeyValuePair<string, string>> GetHeaders(string authorization, string contentType)
        {

            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
            headers.Add(new KeyValuePair<string, string>("Authorization", authorization));
            headers.Add(new KeyValuePair<string, string>("Content-Type",  contentType));
            return headers;

        }
        /// <summary>
        /// Each call creates and disposes its own HttpClient and posts whatever the pairs hold at
        /// that moment. The response is returned without its status code being checked.
        /// </summary>
        public async Task<HttpResponseMessage> SendSMS()
        {
            using (var smsClient = new HttpClient())
            {

                HttpRequestMessage httpRequestMessage = new HttpRequestMessage(
                   HttpMethod.Post,
                   twilioSendSMSURL);

                // The header comes from the account ID and token rather than from AuthKey, so
                // account "AC1" with token "tok" gives "Basic " plus Base64 of "AC1:tok".
                var byteArray = System.Text.Encoding.ASCII.GetBytes(String.Format("{0}:{1}", _accountId, AuthToken));
                smsClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                FormUrlEncodedContent httpContent = new FormUrlEncodedContent(pairs);
                HttpResponseMessage result = await smsClient.PostAsync(twilioSendSMSURL, httpContent);
                return result;
            }

        }
        /// <summary>
        /// The callback argument is not used; the from, to and msg arguments replace any pairs
        /// already added.
        /// </summary>
        public async Task<HttpResponseMessage> SendSMS(string from, string to, string msg, NotificationEventCallbackDefinition notificationEventCallbackDefinition)
        {
            HttpResponseMessage result = null;
            Clear();
            // Numbers go out as given, without the E.164 sanitizing that SMSService applies.
            AddPair("To", to);
            AddPair("From", from);
            AddPair("Body", msg);
            result = await SendSMS();
            
            return result;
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
        /// <summary>
        /// The HTTP response body is handed to the processor.
        /// </summary>
        public async Task<SMSSendResponse> SendSMS(SMSMessage sms, NotificationEventCallbackDefinition notificationEventCallbackDefinition)
        {
            // Here too the numbers are sent unsanitized. The reply body is awaited rather than
            // blocked on with .Result.
            Clear();
            AddPair("To", sms.To);
            AddPair("From", sms.From);
            AddPair("Body", sms.Body);
           
            HttpResponseMessage resp = await SendSMS();
            SMSResponseProcessor rp = new SMSResponseProcessor();
            string content = await resp.Content.ReadAsStringAsync();
            return rp.ProcessSendResponse(content);
            
        }

        public bool GetIsActivated()
        {
            return GetIsLicensed();
        }

        /// <summary>
        /// The token itself is not checked; only the key and the account ID need to be non-empty.
        /// </summary>
        public bool GetIsLicensed()
        {
            return !(String.IsNullOrEmpty(_AuthKey) || String.IsNullOrEmpty(_accountId));
        }

        public bool GetIsSetup()
        {
            return GetIsLicensed();
        }
    }
}
