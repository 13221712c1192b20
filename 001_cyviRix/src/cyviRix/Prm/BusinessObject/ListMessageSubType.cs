/*
 * Maps a message subtype row with its own key, a name, and a MessageTypeUid that matches the
 * ListMessageType key. MessageTypeUid is held as a bare Guid, with no related-object accessor.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMessageSubType : EntityObject
    {
        public Guid MessageSubTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MessageTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListMessageSubTypeFactory : ObjectFactory<ListMessageSubType>
    {
        public ListMessageSubTypeFactory(ObjectContext context) : base(context) { }
    }
}
