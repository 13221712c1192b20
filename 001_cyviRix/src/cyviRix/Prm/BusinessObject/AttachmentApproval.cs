/*
 * Records who approved an attachment and when: the approving UserPRM, the nullable ApprovedDate
 * and the AttachmentUid that Attachment.AttachmentApprovalAttachment looks this row up by.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AttachmentApproval : EntityObject
    {
        public UserPRM ApprovedByUserPRM { get { return GetRelatedObject<UserPRM>("ApprovedByUserPRMUid"); } set { SetRelatedObject("ApprovedByUserPRMUid", value); } }
        public Guid ApprovedByUserPRMUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime? ApprovedDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public Guid AttachmentApprovalUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
