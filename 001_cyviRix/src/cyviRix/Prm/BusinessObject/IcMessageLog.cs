/*
 * Logs one outbound API call: what was sent and returned, when, the HTTP status, whether it went
 * through and the calls left per minute, plus a factory bound to an object context.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class IcMessageLog : EntityObject
    {
        public string DiagnosticMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// HttpStatusCode is nullable, so a row can carry no code; IcMessageQueue keeps its own
        /// HttpStatusCode as a string instead.
        /// </summary>
        public int? HttpStatusCode { get { return GetValue<int?>(); } set { SetValue(value); } }
        public Guid IcMessageLogUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MessageName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// MessageObjectId is a nullable Guid, unlike IcMessageLogUid, so a log row need not point
        /// to any object.
        /// </summary>
        public Guid? MessageObjectId { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public string RawReturn { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime RepliedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool SuccessfullyTransmitted { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int CallsLeftPerMinute { get { return GetValue<int>(); } set { SetValue(value); } }
        public string MessageCategory { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RawSend { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime SentDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string WebApiDirectory { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class IcMessageLogFactory : ObjectFactory<IcMessageLog>
    {
        public IcMessageLogFactory(ObjectContext context) : base(context) { }
    }
}
