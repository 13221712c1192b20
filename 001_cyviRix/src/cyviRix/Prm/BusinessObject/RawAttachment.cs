using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RawAttachment : EntityObject
    {
        public byte[] AttachmentContent { get { return GetValue<byte[]>(); } set { SetValue(value); } }
        public byte[] InkImage { get { return GetValue<byte[]>(); } set { SetValue(value); } }
        public Guid AttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Attachment Attachment { get { return GetRelatedObject<Attachment>("AttachmentUid"); } set { SetRelatedObject("AttachmentUid", value); } }
    }

    public class RawAttachmentFactory : ObjectFactory<RawAttachment>
    {
        public RawAttachmentFactory(ObjectContext context) : base(context) { }
    }
}
