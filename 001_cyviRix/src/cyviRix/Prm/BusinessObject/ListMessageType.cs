/*
 * Maps a message type row: a key and a name. ListMessageSubType rows carry this key in their
 * MessageTypeUid column, and the factory creates and finds message types in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMessageType : EntityObject
    {
        public Guid MessageTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListMessageTypeFactory : ObjectFactory<ListMessageType>
    {
        public ListMessageTypeFactory(ObjectContext context) : base(context) { }
    }
}
