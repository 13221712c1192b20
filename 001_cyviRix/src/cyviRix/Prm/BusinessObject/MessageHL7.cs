using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageHL7 : EntityObject
    {
        public Guid MessageHL7Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.HL7MessageType;
        public string ReviewNotes { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class MessageHL7Factory : ObjectFactory<MessageHL7>
    {
        public MessageHL7Factory(ObjectContext context) : base(context) { }
    }
}
