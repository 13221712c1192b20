/*
 * Links an attachment group key to an attachment type key in a row with no other values.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class UDFAttachmentGroup : EntityObject
    {
        public Guid AttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AttachmentTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
