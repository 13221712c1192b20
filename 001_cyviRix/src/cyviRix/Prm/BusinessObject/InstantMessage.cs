/*
 * Entity that holds one conversation as a single string under its Uid, stored through the
 * EntityObject value store; InstantMessageFactory creates and finds messages in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class InstantMessage : EntityObject
    {
        public Guid InstantMessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Conversation { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class InstantMessageFactory : ObjectFactory<InstantMessage>
    {
        public InstantMessageFactory(ObjectContext context) : base(context) { }
    }
}
