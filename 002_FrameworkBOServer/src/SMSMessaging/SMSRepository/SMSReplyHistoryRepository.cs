/*
 * Stores an inbound SMS reply as an SMSReplyHistory row, then passes the reply body to the
 * response service named on the matching sent message. ConsumeSMSReply keeps the reply in the
 * public _SMSReplyResponse field. CreateSMSReplyHistory and ProcessReplyHistory both read that
 * field, so ConsumeSMSReply must be called first on the same instance. CreateSMSReplyHistory saves
 * the row and then calls ProcessReplyHistory. That method looks up SMSSendHistory rows to find the
 * listener Aqn and args to pass on.
 */
using FrameworkBO.Server.SMSMessaging.SMSServices;
using cyviRix.Prm.BusinessObject;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.SMSMessaging.Interfaces;
using SMSReplyResponse = cyviRix.FrameworkBO.Util.SMSServices.SMSReplyResponse;

namespace FrameworkBO.Server.SMSMessaging.SMSRepository
{
    /// <summary>
    /// This class serializes SMSReplyHistory messages to the database
    /// </summary>
    public class SMSReplyHistoryRepository: ISMSReplyHistoryRepository
    {
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly ISMSResponseService _smsResponseService;
        /// <summary>
        /// Set only by ConsumeSMSReply and read by both later methods, so one instance holds one
        /// reply at a time.
        /// </summary>
        public SMSReplyResponse _SMSReplyResponse;


        public SMSReplyHistoryRepository(IAppServerDbContext appServerDbContext, ISMSResponseService smsResponseService)
        {
            _appServerDbContext = appServerDbContext;
            _smsResponseService = smsResponseService;
        }


        /// <summary>
        /// Only stores the reply for the later calls and returns false in every case.
        /// </summary>
        public bool ConsumeSMSReply(SMSReplyResponse smsReplyResponse)
        {
            _SMSReplyResponse = smsReplyResponse;

            return false;
        }


        /// <summary>
        /// Returns the SMSReplyHistoryUid read after SaveChanges. Processing runs only after the
        /// using block ends, so the reply row is saved before the listener is called.
        /// </summary>
        public Guid? CreateSMSReplyHistory()
        {
            Guid? retVal;
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("SMSReplyHistoryRepository.CreateSMSHistory"))
            {
                var ListFactory = new SMSReplyHistoryFactory(objectContext);
                var item = ListFactory.CreateObject();
                // Counts arrive as strings: "2" becomes 2, while null, non-numeric text or a value
                // outside the short range such as "40000" becomes 0.
                item.NumMedia = short.TryParse(_SMSReplyResponse.NumMedia, out short ShortVal) ? ShortVal : (short)0;
                item.NumSegments = short.TryParse(_SMSReplyResponse.NumSegments, out ShortVal) ? ShortVal : (short)0;
                item.ToCountry = _SMSReplyResponse.ToCountry;
                item.ToState = _SMSReplyResponse.ToState;
                item.MessageSid = _SMSReplyResponse.MessageSid;
                item.ToCity = _SMSReplyResponse.ToCity;
                item.FromZip = _SMSReplyResponse.FromZip;
                item.SmsSid = _SMSReplyResponse.SmsSid;
                item.FromState = _SMSReplyResponse.FromState;
                item.SmsStatus = _SMSReplyResponse.SmsStatus;
                item.FromCity = _SMSReplyResponse.FromCity;
                item.Body = _SMSReplyResponse.Body;
                item.FromCountry = _SMSReplyResponse.FromCountry;
                item.ToNumber = _SMSReplyResponse.To;
                item.ToZip = _SMSReplyResponse.ToZip;
                item.MessageSid = _SMSReplyResponse.MessageSid;
                item.AccountSid = _SMSReplyResponse.AccountSid;
                item.FromNumber = _SMSReplyResponse.From;
                item.ApiVersion = _SMSReplyResponse.ApiVersion;

                objectContext.SaveChanges();
                retVal = item.SMSReplyHistoryUid;             
            }


            //After the reply is stored, pass it on for processing
            ProcessReplyHistory(EmailStatusEnum.Received, _SMSReplyResponse.Body);

            return retVal;            
        }


        //Send inbound SMS back out for processing    
        public bool ProcessReplyHistory(EmailStatusEnum smsStatus, string ReplyBody)
        {
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("SMSReplyHistoryRepository.CreateSMSHistory"))
            {
                var ListFactory = new SMSSendHistoryFactory(objectContext);
                // First tries a sent message whose sid equals the reply's SmsSid; when one is
                // found, nothing further is done here.
                var item = ListFactory.FindFirst("sid = {0}", _SMSReplyResponse.SmsSid);



                //Look up the sent message by the reply's sid
                if (item == null)
                {
                    //Get the notification from the latest message sent to the replying number

                    List<SMSSendHistory> existingData = ListFactory.Find("ToNumber = {0}", _SMSReplyResponse.From).OrderByDescending(hl => hl.date_created).ToList();
                    // Fallback is the newest message sent to the replying number, by date_created.
                    // Rows whose date_created failed to parse in SMSSendHistoryRepository hold
                    // DateTime.MinValue and sort last. With no such message there is no listener
                    // to notify.
                    if (existingData.Count == 0)
                    {
                        return false;
                    }

                    //Pass the listener Aqn and args of that message to the response service
                    var EventHandlerAqn = existingData[0].ListenerAqn;
                    var EventHandlerArgs = existingData[0].ListenerArgs;


                    // Any exception from the response service is caught and written to the
                    // console, so it never reaches CreateSMSReplyHistory.
                    try
                    {
                        //Send message to eventhandler by wrapping call to the responservice 
                        _smsResponseService.Process(EventHandlerAqn, EventHandlerArgs, _SMSReplyResponse.From, ReplyBody);

                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("An error occurred: '{0}'", e);
                    }
                }
                // Every path returns false, so the result does not tell the caller whether a
                // listener was called.
                return false;  
            }            
        }




    }
}
