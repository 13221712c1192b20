/*
 * Holds one queued outbound message for an entity named by type and id, with its sent and accepted
 * flags, its sent count and date, and error, status and diagnostic text.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class IcMessageQueue : EntityObject
    {
        public string DiagnosticDetails { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// EntityId is a string, not a Guid, so ids of any form fit; EntityType names what the id
        /// refers to.
        /// </summary>
        public string EntityId { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EntityType { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid IcMessageQueueUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsAccepted { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Error { get { return GetValue<string>(); } set { SetValue(value); } }
        public string HttpStatusCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsSent { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string SendResponseResultType { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// SentCount is a stored int, and nothing in this class increments it.
        /// </summary>
        public int SentCount { get { return GetValue<int>(); } set { SetValue(value); } }
        public DateTime SentDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
    }
}
