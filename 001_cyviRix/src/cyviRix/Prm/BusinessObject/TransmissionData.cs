/*
 * Stores one received transmission: the raw message, its request id and type, when it arrived, and
 * its processed and error state with the last error text.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class TransmissionData : EntityObject
    {
        public bool IsError { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string LastError { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool MessageProcessed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string RequestId { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Column name of RequestId, for queries that look up a transmission by request id rather
        /// than through the typed property.
        /// </summary>
        public const string RequestIdColumn = "RequestId";
        public DateTime TransmissionReceivedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string RawMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public string TransmissionType { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class TransmissionDataFactory : ObjectFactory<TransmissionData>
    {
        public TransmissionDataFactory(ObjectContext context) : base(context) { }
    }
}
