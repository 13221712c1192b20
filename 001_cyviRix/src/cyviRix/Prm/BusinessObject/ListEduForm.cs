/*
 * Education form entry with a Guid key, a Name, Notes and an XSL file name. It reaches its
 * Attachment both as a raw Guid and as a related object.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListEduForm : EntityObject
    {
        /// <summary>
        /// The relation is looked up by the string "AttachmentUid", which matches the AttachmentUid
        /// property below. Keep the two names in step if either one changes.
        /// </summary>
        public Attachment Attachment { get { return GetRelatedObject<Attachment>("AttachmentUid"); } set { SetRelatedObject("AttachmentUid", value); } }
        public Guid AttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid EduFormUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string XSLFileName { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
