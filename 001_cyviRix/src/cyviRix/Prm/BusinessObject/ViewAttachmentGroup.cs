/*
 * Entity object carrying only an AttachmentGroupUid, paired with a factory that passes its
 * ObjectContext to the ObjectFactory base for lookups.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewAttachmentGroup : EntityObject
    {
        public Guid AttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ViewAttachmentGroupFactory : ObjectFactory<ViewAttachmentGroup>
    {
        public ViewAttachmentGroupFactory(ObjectContext context) : base(context) { }
    }
}
