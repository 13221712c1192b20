/*
 * Holds the parsed reply to an SMS send, using the reply's own snake_case field names, and records
 * a sent message into send history. A reply counts as successful when sid is non-empty. Save first
 * fills blank body, to, from, num_segments and date_created with defaults. It then hands this
 * object and the callback definition to SMSSendHistoryRepository and returns the ID that
 * CreateSMSHistory yields. The code and message properties expose the loosely typed error_code and
 * error_message as strings.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Util.SMSRepository;
using System;
using FrameworkBO.MobileNeo;

namespace cyviRix.FrameworkBO.Util.Notifications.Twilio
{
    public class SMSSendResponse
    {
        public string sid { get; set; }
        public string date_created { get; set; }
        public string date_updated { get; set; }
        public object date_sent { get; set; }
        public string account_sid { get; set; }
        public string to { get; set; }
        public string from { get; set; }
        public object messaging_service_sid { get; set; }
        public string body { get; set; }
        public string status { get; set; }
        public string num_segments { get; set; }
        public string num_media { get; set; }
        public string direction { get; set; }
        public string api_version { get; set; }
        public object price { get; set; }
        public string price_unit { get; set; }
      
        /// <summary>
        /// Typed as object, so numbers as well as strings can be stored; code and message read them
        /// back as strings.
        /// </summary>
        public object error_code { get; set; }
        public object error_message { get; set; }
        public string uri { get; set; }
        public Subresource_Uris subresource_uris { get; set; }

        private string _ResponseRaw;
        /// <summary>
        /// Keeps the unparsed reply text alongside the parsed fields; nothing in this class assigns
        /// it.
        /// </summary>
        public string ResponseRaw
        {
            get
            {
                return _ResponseRaw;
            }
            set
            {
                _ResponseRaw = value;  
                return;
            }
        }
      
        /// <summary>
        /// A reply with no sid, such as one that only fills error_code and error_message, yields
        /// false.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                return !String.IsNullOrEmpty(sid);
            }
        }
        /// <summary>
        /// Exposes error_code as a string. A non-string value, such as a number, stored in error_code
        /// by deserialization is converted to its string form.
        /// </summary>
        public string code
        {
            get
            {
                return error_code?.ToString();
            }
            set
            { 
                // Stores the string itself, so the code getter returns it unchanged.
                error_code = value;
            } 
        }
        /// <summary>
        /// A non-string error_message makes the getter throw.
        /// </summary>
        public string message
        {
            get
            {
                return (string)error_message;
            }
            set
            {
                error_message = value;
            }
        }

        private string _ListenerAqn;
        public string ListenerAqn
        {
              get
            {
                if (_ListenerAqn == null)
                {                  
                    return null;
                }

                return _ListenerAqn;
            }
            set
            {
                _ListenerAqn = value;
            } 
        }
        
        private NotificationEventCallbackArgs _ListenerArgs;
        public NotificationEventCallbackArgs ListenerArgs
        { 
            get
            {
                if (_ListenerArgs == null)
                {
                    return null;
                }

                return _ListenerArgs;
            }
            set
            {
                _ListenerArgs = value;
            } 
         }
        
        /// <summary>
        /// Defaults are written into this object before the repository sees it, so they stay
        /// visible to the caller afterwards. ConsumeSMSHistory reads this reply and the callback
        /// definition before CreateSMSHistory runs. The nullable ID from CreateSMSHistory is
        /// returned as is.
        /// </summary>
        public Guid? Save(IDBContextProvider dbContext, NotificationEventCallbackDefinition onm)
        {
            InitializeUnsetRequiredFields();

            SMSSendHistoryRepository sendHistoryRepository = new SMSSendHistoryRepository(dbContext);
            sendHistoryRepository.ConsumeSMSHistory(this, onm);
            Guid? smsSendID = sendHistoryRepository.CreateSMSHistory();
            return smsSendID;
        }

        /// <summary>
        /// Only null or empty fields are replaced: body, to and from become empty strings and
        /// num_segments becomes "0". date_created becomes today's local date in the current
        /// culture's short form. A value already present, such as a date_created from the reply, is
        /// kept.
        /// </summary>
        internal void InitializeUnsetRequiredFields()
        {
            if (String.IsNullOrEmpty(body))
            {
                body = "";
            }
            if (String.IsNullOrEmpty(num_segments))
            {
                num_segments = "0";
            }
            if (String.IsNullOrEmpty(date_created))
            {
                date_created = DateTime.Now.ToShortDateString(); 
            }
            if (String.IsNullOrEmpty(to))
            {
                to = "";
            }
            if (String.IsNullOrEmpty(from))
            {
                from = "";
            }
        }

        public bool HandleCallback(NotificationEventCallbackDefinition callbackDefinition)
        {
            return false;
        }
    }
    
    /// <summary>
    /// Nested object for the reply's subresource_uris field; only media is mapped.
    /// </summary>
    public class Subresource_Uris
    {
        public string media { get; set; }
    }
}
