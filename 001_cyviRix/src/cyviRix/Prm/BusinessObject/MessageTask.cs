/*
 * A message part for a task, holding a note, the CPO fields, the owning message's key and who last
 * modified it. GetContentAsHtml renders Note through MessageContentHtml, and a factory builds
 * instances over an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageTask : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.Of(Note); }

        public Guid MessageTaskUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string CPOApproved { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime CPODate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public int CPOMinutes { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid CPOProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Note { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Static and read-only, so every MessageTask shares the one SystemGuid.TaskMessageType
        /// value and nothing is stored with each row.
        /// </summary>
        public static readonly Guid MessageType = SystemGuid.TaskMessageType;
    }

    public class MessageTaskFactory : ObjectFactory<MessageTask>
    {
        public MessageTaskFactory(ObjectContext context) : base(context) { }
    }
}
