/*
 * Keeps an SMS send response in a field and then saves it as a new SMS history record through a
 * database context. ConsumeSMSHistory must run before CreateSMSHistory, because CreateSMSHistory
 * reads every value from the response that ConsumeSMSHistory stored.
 */
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Util.Notifications.Twilio;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using System;
namespace cyviRix.FrameworkBO.Util.SMSRepository
{
    public class SMSSendHistoryRepository : ISMSSendHistoryRepository
    {
        private readonly IDBContextProvider _dbContextProvider = null;
        /// <summary>
        /// Holds state shared between the two calls. Each ConsumeSMSHistory call replaces it.
        /// </summary>
        public SMSSendResponse _SMSSendResponse = null;
        public SMSSendHistoryRepository(IDBContextProvider dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }
        /// <summary>
        /// When a callback definition is given, its Aqn and args are copied onto the stored
        /// response, so the next CreateSMSHistory saves them with the record.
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
            // The context is disposed when the block ends, after the save.
            using (var objContext = _dbContextProvider.GetDefaultObjectContext("SMSSendHistoryRepository.CreateSMSHistory"))
            {
                var SMSSendHistoryFactory = new SMSSendHistoryFactory(objContext);
                var subject = (SMSSendHistory)SMSSendHistoryFactory.CreateObject();
                subject.account_sid = _SMSSendResponse.account_sid;
                subject.body = _SMSSendResponse.body;
                int converted = 0;
                // TryParse sets converted to 0 when parsing fails, so "3" stores 3 but null or
                // "abc" stores 0.
                int.TryParse(_SMSSendResponse.num_segments, out converted);
                subject.num_segments = converted;
                DateTime dtConverted;
                // When parsing fails, dtConverted is DateTime.MinValue, and that value is stored.
                DateTime.TryParse(_SMSSendResponse.date_created, out dtConverted);
                subject.date_created = dtConverted;
                subject.ToNumber = _SMSSendResponse.to;
                subject.FromNumber = _SMSSendResponse.from;
                subject.sid = _SMSSendResponse.sid;
                subject.status = _SMSSendResponse.status;
                // TryParse overwrites converted, so the segment count does not carry over into
                // num_media.
                int.TryParse(_SMSSendResponse.num_media, out converted);
                subject.num_media = converted;
                subject.direction = _SMSSendResponse.direction;
                subject.version = _SMSSendResponse.api_version;
                subject.uri = _SMSSendResponse.uri;
                // When date_sent is null, subject.date_sent is not assigned and keeps whatever
                // value the factory gave it.
                if (_SMSSendResponse.date_sent != null)
                {
                    DateTime.TryParse(_SMSSendResponse.date_sent.ToString(), out dtConverted);
                    subject.date_sent = dtConverted;
                }
                subject.error_message = (string)_SMSSendResponse.error_message;
                subject.error_code = (string)_SMSSendResponse.error_code;

                subject.ListenerAqn = _SMSSendResponse.ListenerAqn;
                // The args are stored as JSON text, so a null value is stored as "null".
                subject.ListenerArgs = JsonConvert.SerializeObject(_SMSSendResponse.ListenerArgs);

                objContext.SaveChanges(true, 30);
                return subject.SMSSendHistoryUid;
            }


        }
    }
}
