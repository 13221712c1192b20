using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Web;

namespace cyviRix.FrameworkBO.Util.SMSServices
{
    /// <summary>
    /// An inbound text reply built from a form-encoded body. Field names map to the properties of
    /// the same name.
    /// </summary>
    public class SMSReplyResponse
    {
        public SMSReplyResponse()
        {
            // With no body, the status stays at this placeholder.
            SmsStatus = "204 No Content";
        }

        public SMSReplyResponse(string body)
        {
            try
            {
                var parsedBody = System.Web.HttpUtility.ParseQueryString(body);
                foreach (string key in parsedBody)
                {
                    KeyValuePair<string, string> pair = new KeyValuePair<string, string>(key, parsedBody[key]);
                    // The lookup is case-sensitive and public-instance only. Keys with no matching
                    // property are dropped silently.
                    System.Reflection.PropertyInfo p = this.GetType().GetProperty(pair.Key, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                    if (p != null)
                    {
                        p.SetValue(this, pair.Value, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // A parse failure puts the exception text in SmsStatus. Fields set before the
                // failure keep their values.
                SmsStatus = ex.Message;
            }

        }

        /// <summary>
        /// Location
        /// </summary>
        public string ToCountry
        {
            get;
            set;
        }

        /// <summary>
        /// Location
        /// </summary>
        public string ToState
        {
            get;
            set;
        }

        /// <summary>
        /// unique identifier can be used to retrieve information about the original outbound message or the message Feedback.
        /// </summary>
        public string SmsMessageSid
        {
            get;
            set;
        }

        /// <summary>
        /// Attachment count, Always 0 if SMS else an integer lessthan 9
        /// </summary>
        public string NumMedia
        {
            get;
            set;
        }

        /// <summary>
        /// Location
        /// </summary>
        public string ToCity
        {
            get;
            set;
        }

        /// <summary>
        /// Location
        /// </summary>
        public string FromZip
        {
            get;
            set;
        }

        /// <summary>
        /// The same as MessageSid. SmsSid may be removed in later API versions.
        /// </summary>
        public string SmsSid
        {
            get;
            set;
        }

        /// <summary>
        /// Location
        /// </summary>
        public string FromState
        {
            get;
            set;
        }

        /// <summary>
        /// Current status of the message.
        /// number are accepted: queued, failed, sent, delivered, undelivered, receiving, received.
        /// </summary>
        public string SmsStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Location
        /// </summary>
        public string FromCity
        {
            get;
            set;
        }

        /// <summary>
        /// Text body of the message. Inline images are represented by an &lt;inline&gt; XML element in the body as described in Sending MMS messages.
        /// </summary>
        public string Body
        {
            get;
            set;
        }

        /// <summary>
        /// Location
        /// </summary>
        public string FromCountry
        {
            get;
            set;
        }

        /// <summary>
        /// The destination phone number.
        /// You should specify To in E.164 format, which prepends the number with a '+' and includes a country code.
        /// </summary>
        public string To
        {
            get;
            set;
        }

        /// <summary>
        /// Location
        /// </summary>
        public string ToZip
        {
            get;
            set;
        }

        /// <summary>
        /// number of segments 2 or 4
        /// </summary>
        public string NumSegments
        {
            get;
            set;
        }

        /// <summary>
        /// Unique identifier for this SMS message
        /// </summary>
        public string MessageSid
        {
            get;
            set;
        }

        /// <summary>
        /// The unique identifier of the account (AccountSID) that sent the message
        /// </summary>
        public string AccountSid
        {
            get;
            set;
        }

        /// <summary>
        /// The originator of the message.
        /// This must be a Twilio phone number, short code, or an alphanumeric-sender ID.
        /// </summary>
        public string From
        {
            get;
            set;
        }

        /// <summary>
        /// The API version for the messaging request
        /// </summary>
        public string ApiVersion
        {
            get;
            set;
        }

    }
}
