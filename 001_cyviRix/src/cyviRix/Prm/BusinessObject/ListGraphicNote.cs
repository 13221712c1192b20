/*
 * Graphic note list entry that holds a Guid key and raw content bytes, plus an ObjectContext-bound
 * factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListGraphicNote : EntityObject
    {
        public Guid ListGraphicNoteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public byte[] AttachmentContent { get { return GetValue<byte[]>(); } set { SetValue(value); } }
    }

    public class ListGraphicNoteFactory : ObjectFactory<ListGraphicNote>
    {
        public ListGraphicNoteFactory(ObjectContext context) : base(context) { }
    }
}
