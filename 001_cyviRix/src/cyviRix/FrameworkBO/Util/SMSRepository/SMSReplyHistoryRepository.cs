/*
 * Records an incoming SMS reply and passes it on to a response listener. The calls must come in
 * order: ConsumeSMSReply stores the reply in the public _SMSReplyResponse field, and
 * CreateSMSReplyHistory then copies its fields into a new SMSReplyHistory row and saves it.
 * CreateSMSReplyHistory then calls ProcessReplyHistory. That method looks for an earlier sent
 * message matching the reply and, through its listener data, invokes ISMSResponseService.Process.
 * All state lives in that single field, so an instance holds one reply at a time.
 */
using System;
using System.Linq;
using FrameworkBO.MobileNeo;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Util.SMSServices;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Util.SMSRepository
{
    public class SMSReplyHistoryRepository : ISMSReplyHistoryRepository
    {
        readonly IDBContextProvider _dbContextProvider;
        readonly ISMSResponseService _smsResponseService;

        /// <summary>
        /// This must be set through ConsumeSMSReply before either of the other methods runs, or
        /// they throw a NullReferenceException.
        /// </summary>
        public SMSReplyResponse _SMSReplyResponse;

        public SMSReplyHistoryRepository(IDBContextProvider dbContextProvider, ISMSResponseService smsResponseService)
        {
            this._dbContextProvider = dbContextProvider;
            this._smsResponseService = smsResponseService;
        }

        /// <summary>
        /// Only stores the reply and always returns false; nothing is saved until
        /// CreateSMSReplyHistory is called.
        /// </summary>
        public bool ConsumeSMSReply(SMSReplyResponse smsReplyResponse)
        {
            _SMSReplyResponse = smsReplyResponse;
            return false;
        }
        
        public Guid? CreateSMSReplyHistory()
        {
            Guid smsReplyHistoryUid;
            using (Neo.Core.ObjectContext objectContext = _dbContextProvider.GetDefaultObjectContext("SMSReplyHistoryRepository.CreateSMSHistory"))
            {
                var smsReplyHistoryFactory = new SMSReplyHistoryFactory(objectContext);
                SMSReplyHistory smsReplyHistory = (SMSReplyHistory)smsReplyHistoryFactory.CreateObject();
                short numMedia;
                // TryParse leaves 0 in numMedia when the text is null or not a valid short. The
                // same variable is then reused for NumSegments. For example, NumMedia "2" and
                // NumSegments "x" give 2 and 0.
                short.TryParse(_SMSReplyResponse.NumMedia, out numMedia);
                smsReplyHistory.NumMedia = numMedia;
                short.TryParse(_SMSReplyResponse.NumSegments, out numMedia);
                smsReplyHistory.NumSegments = numMedia;
                smsReplyHistory.ToCountry = _SMSReplyResponse.ToCountry;
                smsReplyHistory.ToState = _SMSReplyResponse.ToState;
                smsReplyHistory.MessageSid = _SMSReplyResponse.MessageSid;
                smsReplyHistory.ToCity = _SMSReplyResponse.ToCity;
                smsReplyHistory.FromZip = _SMSReplyResponse.FromZip;
                smsReplyHistory.SmsSid = _SMSReplyResponse.SmsSid;
                smsReplyHistory.FromState = _SMSReplyResponse.FromState;
                smsReplyHistory.SmsStatus = _SMSReplyResponse.SmsStatus;
                smsReplyHistory.FromCity = _SMSReplyResponse.FromCity;
                smsReplyHistory.Body = _SMSReplyResponse.Body;
                smsReplyHistory.FromCountry = _SMSReplyResponse.FromCountry;
                // The reply's To and From fields map to the ToNumber and FromNumber columns.
                smsReplyHistory.ToNumber = _SMSReplyResponse.To;
                smsReplyHistory.ToZip = _SMSReplyResponse.ToZip;
                smsReplyHistory.MessageSid = _SMSReplyResponse.MessageSid;
                smsReplyHistory.AccountSid = _SMSReplyResponse.AccountSid;
                smsReplyHistory.FromNumber = _SMSReplyResponse.From;
                smsReplyHistory.ApiVersion = _SMSReplyResponse.ApiVersion;
                
                // The row is saved before its uid is read, so the uid returned belongs to the
                // persisted row.
                objectContext.SaveChanges();

                smsReplyHistoryUid = smsReplyHistory.SMSReplyHistoryUid;
            }
            // Processing runs after this context is disposed, on a context of its own, and its
            // boolean result is discarded.
            ProcessReplyHistory(EmailStatusEnum.Processed, _SMSReplyResponse.Body);
            return smsReplyHistoryUid;
        }
        /// <summary>
        /// Returns false on every path, and the outcome shows up only in whether the listener was
        /// invoked.
        /// </summary>
        public bool ProcessReplyHistory(EmailStatusEnum smsStatus, string ReplyBody)
        {
            using (Neo.Core.ObjectContext objectContext = _dbContextProvider.GetDefaultObjectContext("SMSReplyHistoryRepository.CreateSMSHistory"))
            {
                var smsSendHistoryFactory = new SMSSendHistoryFactory(objectContext);
                // Looks for the sent message whose sid equals the reply's SmsSid.
                var foundSMSSendHistory = smsSendHistoryFactory.FindFirst("sid = {0}", _SMSReplyResponse.SmsSid);
                // When a sid match is found, this block is skipped and no listener is invoked.
                if (foundSMSSendHistory == null) {
                    // could not find the sid, so lets look for the from number
                    var foundSMSSendHistoryFromPhoneNumber = smsSendHistoryFactory.Find("ToNumber = {0}", _SMSReplyResponse.From).OrderByDescending(hl => hl.date_created).ToList();
                    if (foundSMSSendHistoryFromPhoneNumber.Count == 0)
                        return false;
                    // The listener data comes from that latest sent message only, even when
                    // several match the number.
                    var ListenerAqn = foundSMSSendHistoryFromPhoneNumber[0].ListenerAqn;
                    var ListenerArgs = @foundSMSSendHistoryFromPhoneNumber[0].ListenerArgs;
                    try
                    {
                        // Passes the caller's ReplyBody together with the reply's sender number.
                        _smsResponseService.Process(ListenerAqn, ListenerArgs, _SMSReplyResponse.From, ReplyBody); 
                    }
                    catch (System.Exception ex)
                    {
                        // Listener failures are written to the console and swallowed, so the reply
                        // history row saved earlier stays in place.
                        Console.WriteLine("An error occurred: '{0}'", ex);
                    }
                }
                return false;
            }
        }
    }
}
