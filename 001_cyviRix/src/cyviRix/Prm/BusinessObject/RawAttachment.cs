using System;
using System.IO;
using System.IO.Compression;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The content of an attachment, one row for one, under the attachment's key.</summary>
    [PrimaryKey("AttachmentUid")]
    public class RawAttachment : EntityObject
    {
        /// <summary>The compression the content is stored with (the attachment's CompressionUid): GZip.</summary>
        private static readonly Guid GZipCompressionUid = new Guid("e1780656-4a2c-4f32-9c56-d9794c822427");

        /// <summary>
        /// The content as its readers use it. Setting it stores it GZip-compressed and marks the attachment's
        /// CompressionUid (CompressAttachment assigns the content to itself for that); content whose attachment is
        /// marked is read back decompressed. Content of a row not yet joined to its attachment is stored as it is.
        /// </summary>
        public byte[] AttachmentContent
        {
            get
            {
                byte[] stored = GetValue<byte[]>();
                Attachment attachment = stored == null ? null : Attachment;
                return attachment != null && attachment.CompressionUid == GZipCompressionUid ? Decompress(stored) : stored;
            }
            set
            {
                Attachment attachment = value == null ? null : Attachment;
                SetValue(attachment == null ? value : Compress(value));
                if (attachment != null)
                {
                    attachment.CompressionUid = GZipCompressionUid;
                }
            }
        }
        public byte[] InkImage { get { return GetValue<byte[]>(); } set { SetValue(value); } }
        public Guid AttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Attachment Attachment { get { return GetRelatedObject<Attachment>("AttachmentUid"); } set { SetRelatedObject("AttachmentUid", value); } }

        private static byte[] Compress(byte[] content)
        {
            using (var buffer = new MemoryStream())
            {
                using (var gzip = new GZipStream(buffer, CompressionMode.Compress, true))
                {
                    gzip.Write(content, 0, content.Length);
                }
                return buffer.ToArray();
            }
        }

        private static byte[] Decompress(byte[] stored)
        {
            using (var gzip = new GZipStream(new MemoryStream(stored), CompressionMode.Decompress))
            using (var content = new MemoryStream())
            {
                gzip.CopyTo(content);
                return content.ToArray();
            }
        }
    }

    public class RawAttachmentFactory : ObjectFactory<RawAttachment>
    {
        public RawAttachmentFactory(ObjectContext context) : base(context) { }
    }
}
