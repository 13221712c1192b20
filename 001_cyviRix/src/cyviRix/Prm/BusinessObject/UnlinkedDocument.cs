/*
 * Records a document not yet linked: its attachment and message keys, the folder type, who
 * rejected it, a LinkingFailed flag and when it was last changed, with a factory for finding such
 * rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class UnlinkedDocument : EntityObject
    {
        public Guid AttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DocumentLinkingFolderTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// LinkingFailed is a stored flag; no retry or reset is done in this class.
        /// </summary>
        public bool LinkingFailed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RejectedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UnlinkedDocumentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class UnlinkedDocumentFactory : ObjectFactory<UnlinkedDocument>
    {
        public UnlinkedDocumentFactory(ObjectContext context) : base(context) { }
    }
}
