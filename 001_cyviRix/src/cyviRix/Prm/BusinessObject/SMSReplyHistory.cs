/*
 * Holds one stored text message reply record: the sender and recipient numbers with their city,
 * state, zip and country, the message body, its identifier strings, its status, and its media and
 * segment counts. Each property reads and writes its own value through the GetValue and SetValue
 * of EntityObject. SMSReplyHistoryFactory creates and finds these records within the ObjectContext
 * it is given.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SMSReplyHistory : EntityObject
    {
        public string AccountSid { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ApiVersion { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Body { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FromCity { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FromCountry { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FromNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FromState { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FromZip { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MessageSid { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Both counts are short here, so a value above 32767 doesn't fit; SMSSendHistory keeps its
        /// counts as int.
        /// </summary>
        public short NumMedia { get { return GetValue<short>(); } set { SetValue(value); } }
        public short NumSegments { get { return GetValue<short>(); } set { SetValue(value); } }
        public Guid SMSReplyHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SmsSid { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SmsStatus { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ToCity { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ToCountry { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ToNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ToState { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ToZip { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class SMSReplyHistoryFactory : ObjectFactory<SMSReplyHistory>
    {
        /// <summary>
        /// The factory only passes the context to its base, so every record it creates or finds
        /// belongs to that context.
        /// </summary>
        public SMSReplyHistoryFactory(ObjectContext context) : base(context) { }
    }
}
