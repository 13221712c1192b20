using cyviRix.FrameworkBO.Util.Notifications.Twilio;
using Neo.Framework;
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace cyviRix.FrameworkBO.Util.SMSServices
{
    public class SMSMessage
    {

        public SMSMessage()
        {
            // Country code put in front of 10-digit numbers in SanitizePhoneToE164.
            countryCode = "1";
        }

        public SMSMessage(string from, string to, string msg)
        {
            From = from;
            To = to;
            Body = msg;
            countryCode = "1";
        }


        /// <summary>
        /// A string of up to eleven (11) alphanumeric characters, with no spaces, that you can use instead of a phone number when sending a message. (Note that the Alphanumeric Sender ID is required to begin with a letter, or the sender ID is one of the keywords -- It's ignored in api/header ).
        /// </summary>
        public string AlphanumericSenderID { 
            get; set; 
        }

        /// <summary>
        /// Text Message
        /// </summary>
        public string Body
        {
            get;
            set;
        }

        public string countryCode
        {
            get;
            set;
        }

        /// <summary>
        /// registered phone number any number starting with digits +1 or 1 shall be entertained.
        /// </summary>
        public string From { get; set; }

        /// <summary>
        /// To shall be phone number starting with the digits +1 or 1 shall be entertained.
        /// </summary>
        public string To { get; set; }

        /// <summary>
        /// PatientUID
        /// </summary>
        public string PatientUid { get; set; }

        public string ClientId { get; set; }

        public string NorsaviaClientId { get; set; }

        private void AddTo(string to)
        {
            To = to;
        }

        /// <summary>
        /// Text with letters is treated as a sender ID and returned unchanged. Otherwise non-digits
        /// are stripped, so "(555) 123-4567" gives 10 digits and "+15551234567". Eleven digits only
        /// get a '+'. Other lengths return the digits alone.
        /// </summary>
        public string SanitizePhoneToE164(string phoneNumber)
        {
            if (phoneNumber == null)
                return string.Empty;

            var alpha = System.Text.RegularExpressions.Regex.IsMatch(phoneNumber, "[a-zA-Z]");
            if(alpha)
            {
                return phoneNumber;
            }

            phoneNumber = System.Text.RegularExpressions.Regex.Replace(phoneNumber, @"\D", string.Empty);
            var l = phoneNumber.Length;
            switch (l)
            {
                case 6: //Int6 alpha
                    return phoneNumber;
                case 10: //int10
                    return "+" + countryCode + phoneNumber;
                case 11: //int11
                    return "+" + phoneNumber;
                default:
                    return phoneNumber;
            }
        }

        /// <summary>
        /// Only numbers with 10 or 11 digits after stripping are valid. Any letter makes the number
        /// invalid.
        /// </summary>
        public bool IsValidToNumber(string phoneNumber)
        {
            if (phoneNumber == null)
                return false;

            var alpha = System.Text.RegularExpressions.Regex.IsMatch(phoneNumber, "[a-zA-Z]");
            if (alpha)
            {
                return false;
            }

            phoneNumber = System.Text.RegularExpressions.Regex.Replace(phoneNumber, @"\D", string.Empty);
            var l = phoneNumber.Length;
            switch (l)
            {
                case 6: //Int6 alpha
                    return false;
                case 7: //Land Line
                    return false;
                case 10: //int10
                    return true;
                case 11: //int11
                    return true;
                default:
                    return false;
            }
        }


        /// <summary>
        /// Builds a local response without sending. Status "100" with error code "12111" means an
        /// invalid To, and "400" means the number passed.
        /// </summary>
        public SMSSendResponse ValidateSMSMessageAsResponse()
        {
            var errorMsg = "The 'To' number {0} is not a valid phone number";
            if (!IsValidToNumber(To))
            {
                return new SMSSendResponse() { from = From, to = To, body = Body,
                    error_code = "12111", // 12111	21211	‘To’ phone number provided is invalid. Please check
                    error_message = string.Format(errorMsg, To),
                    num_segments = "0",
                    status = "100"};
            }

            return new SMSSendResponse()
            {
                sid = "SM5b68890c95688510c2af57d20d509391",
                from = From,
                to = To,
                body = Body,
                error_code = 0,
                error_message = "SMS Text Message Validated",
                num_segments = "0",
                status = "400"
            };
        }
    }
}
