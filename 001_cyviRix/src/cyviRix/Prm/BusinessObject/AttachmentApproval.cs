using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AttachmentApproval : EntityObject
    {
        public Guid AttachmentApprovalUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
