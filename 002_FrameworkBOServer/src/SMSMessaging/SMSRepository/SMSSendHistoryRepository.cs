/*
 * Records an outbound SMS send response as an SMSSendHistory row, together with the listener Aqn
 * and args that SMSReplyHistoryRepository later uses to route replies. ConsumeSMSHistory stores
 * the response and optional callback in the public _SMSSendResponse field. CreateSMSHistory reads
 * that field, so the calls must happen in that order on one instance.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.SMSMessaging.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using System;
using cyviRix.FrameworkBO.Util.Notifications.Twilio;

namespace FrameworkBO.Server.SMSMessaging.SMSRepository
{
    /// <summary>
    /// This class serializes SMSSendHistory messages to the database
    /// </summary>
    public class SMSSendHistoryRepository : ISMSSendHistoryRepository
    {
        private readonly IAppServerDbContext _appServerDbContext;
        public SMSSendResponse _SMSSendResponse;



        public SMSSendHistoryRepository(IAppServerDbContext appServerDbContext)
        {
            _appServerDbContext = appServerDbContext;
        }

        /// <summary>
        /// When a callback definition is given, its Aqn and args are written onto the passed
        /// response object itself. Returns false in every case.
        /// </summary>
        public bool ConsumeSMSHistory(SMSSendResponse smsSendResponse, NotificationEventCallbackDefinition onm = null)
        {
            _SMSSendResponse = smsSendResponse;
            if (onm != null)
            {
                _SMSSendResponse.ListenerAqn = onm.CallbackAqn;
                _SMSSendResponse.ListenerArgs = onm.CallbackArgs;                
            }
            return false;
        }



        public Guid? CreateSMSHistory()
        {
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("SMSSendHistoryRepository.CreateSMSHistory"))
            {
                var ListFactory = new SMSSendHistoryFactory(objectContext);
                var item = ListFactory.CreateObject();
                item.account_sid = _SMSSendResponse.account_sid;
                item.body = _SMSSendResponse.body;
                // TryParse sets intvalue on every call, so a failed parse such as num_segments
                // "abc" stores 0 rather than an earlier value.
                int intvalue = 0;
                Int32.TryParse(_SMSSendResponse.num_segments, out intvalue);
                item.num_segments = intvalue;
                DateTime datevalue;
                // A date that fails to parse leaves datevalue at DateTime.MinValue, which is
                // stored as is.
                DateTime.TryParse(_SMSSendResponse.date_created, out datevalue);
                item.date_created = datevalue;
                item.ToNumber = _SMSSendResponse.to;
                item.FromNumber = _SMSSendResponse.from;
                item.sid = _SMSSendResponse.sid;
                item.status = _SMSSendResponse.status;
                Int32.TryParse(_SMSSendResponse.num_media, out intvalue);
                item.num_media = intvalue;
                item.direction = _SMSSendResponse.direction;
                item.version = _SMSSendResponse.api_version;
                item.uri = _SMSSendResponse.uri;
                // date_sent is parsed only when present; when null, the item's date_sent is not
                // assigned.
                if (_SMSSendResponse.date_sent != null)
                {
                    DateTime.TryParse(_SMSSendResponse.date_sent.ToString(), out datevalue);
                    item.date_sent = datevalue;
                }
                item.error_message = (string)_SMSSendResponse.error_message;
                item.error_code = (string)_SMSSendResponse.error_code;
                item.ListenerAqn = _SMSSendResponse.ListenerAqn;
                // Listener args are stored in the row as JSON text.
                item.ListenerArgs = JsonConvert.SerializeObject(_SMSSendResponse.ListenerArgs);
                objectContext.SaveChanges();
                return item.SMSSendHistoryUid;

            }
        }
    }
}
