/*
 * Maps a stored attachment: its file name parts and dates, content type, size and byte data,
 * thumbnail, approval, group, type, formatting template, strike-out state and print options.
 * Related entities such as AttachmentGroup, AttachmentType and FormattingTemplate resolve through
 * their key columns. RawAttachment and AttachmentApprovalAttachment are found instead from rows
 * that point back by AttachmentUid. A content row is created on demand only while the attachment
 * is itself a new, unsaved row, so the order is: create the attachment, set its key, then read
 * RawAttachment.
 */
using System;
using System.Data;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Attachment : EntityObject
    {
        public string FileExtension { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>The content row; a new attachment gets one on first use, as its creators fill the content right after creating it.</summary>
        public RawAttachment RawAttachment { get { return GetInverseObject<RawAttachment>("AttachmentUid") ?? NewRawAttachment(); } }
        public bool Approved { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Null when no AttachmentApproval row carries this AttachmentUid; read-only, since the
        /// approval row holds the link.
        /// </summary>
        public AttachmentApproval AttachmentApprovalAttachment { get { return GetInverseObject<AttachmentApproval>("AttachmentUid"); } }
        public int AttachmentContentSize { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Same AttachmentContentSize column as the int property above, typed int? so null can be
        /// stored or read.
        /// </summary>
        public int? AttachmentContentSizeNull { get { return GetValue<int?>("AttachmentContentSize"); } set { SetValue(value, "AttachmentContentSize"); } }
        public string AttachmentContentType { get { return GetValue<string>(); } set { SetValue(value); } }
        public byte[] AttachmentData { get { return GetValue<byte[]>(); } set { SetValue(value); } }
        public AttachmentGroup AttachmentGroup { get { return GetRelatedObject<AttachmentGroup>("AttachmentGroupUid"); } set { SetRelatedObject("AttachmentGroupUid", value); } }
        public Guid AttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListAttachmentType AttachmentType { get { return GetRelatedObject<ListAttachmentType>("AttachmentTypeUid"); } set { SetRelatedObject("AttachmentTypeUid", value); } }
        public Guid AttachmentTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CDASectionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ConsentFormUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// DisplayOrder through int?, so a missing order stays distinct from 0.
        /// </summary>
        public int? DisplayOrderNull { get { return GetValue<int?>("DisplayOrder"); } set { SetValue(value, "DisplayOrder"); } }
        public DateTime FileDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// FileDate as DateTime?, letting null be stored in place of a date.
        /// </summary>
        public DateTime? FileDateNull { get { return GetValue<DateTime?>("FileDate"); } set { SetValue(value, "FileDate"); } }
        /// <summary>
        /// FileName, FileNameWithExtension, FileNameWithoutExtension and FileExtension are separate
        /// stored columns; nothing in this class derives one from another, so a caller changing one
        /// sets the others itself.
        /// </summary>
        public string FileName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FileNameWithExtension { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FileNameWithoutExtension { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FilePath { get { return GetValue<string>(); } set { SetValue(value); } }
        public FormattingTemplate FormattingTemplate { get { return GetRelatedObject<FormattingTemplate>("FormattingTemplateUid"); } set { SetRelatedObject("FormattingTemplateUid", value); } }
        public Guid FormattingTemplateUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// A settable byte[] column, read and written like AttachmentData.
        /// </summary>
        public byte[] GetConsentAttachmentData { get { return GetValue<byte[]>(); } set { SetValue(value); } }
        public ListGraphicNote GraphicNote { get { return GetRelatedObject<ListGraphicNote>("GraphicNoteUid"); } set { SetRelatedObject("GraphicNoteUid", value); } }
        public Guid GraphicNoteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string IntermediateData { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Holds an AttachmentPrintOptions flags value; HeaderRequired | FooterRequired gives 3,
        /// meaning both.
        /// </summary>
        public AttachmentPrintOptions PrintingOptions { get { return GetValue<AttachmentPrintOptions>(); } set { SetValue(value); } }
        public bool Received { get { return GetValue<bool>(); } set { SetValue(value); } }
        public RelAttachmentGroup RelAttachmentGroup { get { return GetRelatedObject<RelAttachmentGroup>("RelAttachmentGroupUid"); } set { SetRelatedObject("RelAttachmentGroupUid", value); } }
        public bool StrikeOut { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string StrikeOutNotes { get { return GetValue<string>(); } set { SetValue(value); } }
        public byte[] ThumbnailAttachmentContent { get { return GetValue<byte[]>(); } set { SetValue(value); } }
        public string ThumbnailAttachmentContentType { get { return GetValue<string>(); } set { SetValue(value); } }
        public int ViewMode { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid CompressionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>
        /// Returns null when the attachment has no row or its row is not in the Added state, so a
        /// loaded attachment without content gets no new RawAttachment. Only a new, unsaved
        /// attachment gets one, created in the same Context with the current AttachmentUid, which
        /// must therefore be set before the first read. Example: create an attachment, set
        /// AttachmentUid, read RawAttachment, and a RawAttachment with that key is made; load an
        /// existing attachment that has none, and the getter returns null.
        /// </summary>
        private RawAttachment NewRawAttachment()
        {
            if (Row == null || Row.RowState != DataRowState.Added)
            {
                return null;
            }
            return Context.CreateObject<RawAttachment>(AttachmentUid);
        }
    }

    /// <summary>
    /// Bit flags: None is 0, HeaderRequired 1 and FooterRequired 2. Test a value with &amp; or
    /// HasFlag rather than ==, because 3 holds both bits.
    /// </summary>
    [Flags] public enum AttachmentPrintOptions { None = 0, HeaderRequired = 1, FooterRequired = 2 }

    public class AttachmentFactory : ObjectFactory<Attachment>
    {
        public AttachmentFactory(ObjectContext context) : base(context) { }
    }
}
