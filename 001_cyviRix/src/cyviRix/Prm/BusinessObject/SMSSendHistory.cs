/*
 * Holds one stored record of a sent text message: the sender and recipient numbers, the body,
 * identifier strings, direction, status, error code and message, creation and send times, media
 * and segment counts, and the ListenerAqn and ListenerArgs strings. Values go through the GetValue
 * and SetValue of EntityObject, and SMSSendHistoryFactory works within one ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SMSSendHistory : EntityObject
    {
        public string FromNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ListenerAqn { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ListenerArgs { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SMSSendHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ToNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string account_sid { get { return GetValue<string>(); } set { SetValue(value); } }
        public string body { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// date_created and date_sent are plain DateTime rather than DateTime?, so neither can hold
        /// null, unlike StatementDate of StatementBatchDetailBase.
        /// </summary>
        public DateTime date_created { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime date_sent { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string direction { get { return GetValue<string>(); } set { SetValue(value); } }
        public string error_code { get { return GetValue<string>(); } set { SetValue(value); } }
        public string error_message { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The counts are int here, unlike the short counts of SMSReplyHistory.
        /// </summary>
        public int num_media { get { return GetValue<int>(); } set { SetValue(value); } }
        public int num_segments { get { return GetValue<int>(); } set { SetValue(value); } }
        public string sid { get { return GetValue<string>(); } set { SetValue(value); } }
        public string status { get { return GetValue<string>(); } set { SetValue(value); } }
        public string uri { get { return GetValue<string>(); } set { SetValue(value); } }
        public string version { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class SMSSendHistoryFactory : ObjectFactory<SMSSendHistory>
    {
        public SMSSendHistoryFactory(ObjectContext context) : base(context) { }
    }
}
