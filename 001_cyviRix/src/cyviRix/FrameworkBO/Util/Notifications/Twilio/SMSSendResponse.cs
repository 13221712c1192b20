/*
 * Carries the result of sending one SMS. Its fields are named after the snake_case keys of the
 * JSON send reply and are filled by ProcessSendResponse, or built directly by
 * SMSMessage.ValidateSMSMessageAsResponse for a local validation result.
 */
using System.Linq;

namespace cyviRix.FrameworkBO.Util.Notifications.Twilio
{
    public class SMSSendResponse
    {
        public string sid { get; set; }
        public string date_created { get; set; }
        public string date_updated { get; set; }
        public string date_sent { get; set; }
        public string account_sid { get; set; }
        public string to { get; set; }
        public string from { get; set; }
        public string messaging_service_sid { get; set; }
        public string body { get; set; }
        public string status { get; set; }
        public string messaging_status { get; set; }
        public string num_segments { get; set; }
        public string num_media { get; set; }
        public string price { get; set; } 
        public string price_unit { get; set; }
        public object api_version { get; set; }
        public object uri { get; set; }
        public object subresource_uris { get; set; }
        /// <summary>
        /// Typed object because the shown code stores both strings ("12111", "-1") and the integer
        /// 0 here.
        /// </summary>
        public object error_code { get; set; }
        public string error_message { get; set; }
        public string ResponseRaw { get; set; }
    }
}
