/*
 * Groups attachments under a name and attachment type, with notes, Inactive and StrikeOut flags
 * and last-change data. The group's attachments and its RelAttachmentGroup rows are the rows whose
 * AttachmentGroupUid equals this group's key. A factory creates and loads groups in an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AttachmentGroup : EntityObject
    {
        /// <summary>
        /// Read-only list of the Attachment rows whose AttachmentGroupUid points to this group; an
        /// attachment joins the group through its own AttachmentGroup or AttachmentGroupUid.
        /// </summary>
        public IEntityObjectList<Attachment> AttachmentAttachmentGroup { get { return GetRelatedObjects<Attachment>("AttachmentGroupUid"); } }
        public Guid AttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListAttachmentType AttachmentType { get { return GetRelatedObject<ListAttachmentType>("AttachmentTypeUid"); } set { SetRelatedObject("AttachmentTypeUid", value); } }
        public Guid AttachmentTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public IEntityObjectList<RelAttachmentGroup> RelAttachmentGroupAttachmentGroup { get { return GetRelatedObjects<RelAttachmentGroup>("AttachmentGroupUid"); } }
        public bool StrikeOut { get { return GetValue<bool>(); } set { SetValue(value); } }
    }

    public class AttachmentGroupFactory : ObjectFactory<AttachmentGroup>
    {
        public AttachmentGroupFactory(ObjectContext context) : base(context) { }
    }
}
