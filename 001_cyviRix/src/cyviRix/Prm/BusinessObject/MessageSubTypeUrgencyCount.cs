/*
 * Stores a count of messages for one pairing of message sub type and urgency. Each property reads
 * and writes through the EntityObject base, and a factory creates or loads the rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageSubTypeUrgencyCount : EntityObject
    {
        public Guid MessageSubTypeUrgencyCountUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int MessageCount { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid MessageSubTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MessageUrgencyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    /// <summary>
    /// Built over an ObjectContext, which it hands straight to the ObjectFactory base.
    /// </summary>
    public class MessageSubTypeUrgencyCountFactory : ObjectFactory<MessageSubTypeUrgencyCount>
    {
        public MessageSubTypeUrgencyCountFactory(ObjectContext context) : base(context) { }
    }
}
