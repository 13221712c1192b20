/*
 * Maps a row that links an attachment group to other records, each by a Guid column: a visit,
 * person, message, observation order, referral, account responsible party or patient-provider
 * relationship. Related-object properties resolve those columns, Attachments reaches the group's
 * attachments through AttachmentGroup, and VisitProcedure rows can point back to this row.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelAttachmentGroup : EntityObject
    {
        /// <summary>
        /// Each related-object property works through the Guid column it names, the same column
        /// that the matching Uid property reads and writes.
        /// </summary>
        public AccountResponsibleParty AccountResponsibleParty { get { return GetRelatedObject<AccountResponsibleParty>("AccountResponsiblePartyUid"); } set { SetRelatedObject("AccountResponsiblePartyUid", value); } }
        public Guid AccountResponsiblePartyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IncludeInSummary { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ObservationOrderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientProviderRelationshipUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientReferralUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelAttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The Attachments property below goes through this object and yields null, not an empty
        /// list, when no group is found for AttachmentGroupUid.
        /// </summary>
        public AttachmentGroup AttachmentGroup { get { return GetRelatedObject<AttachmentGroup>("AttachmentGroupUid"); } set { SetRelatedObject("AttachmentGroupUid", value); } }
        /// <summary>The attachments of the linked group (Attachment.AttachmentGroupUid).</summary>
        public IEntityObjectList<Attachment> Attachments { get { return AttachmentGroup?.AttachmentAttachmentGroup; } }
        public Message Message { get { return GetRelatedObject<Message>("MessageUid"); } set { SetRelatedObject("MessageUid", value); } }
        public ObservationOrder ObservationOrder { get { return GetRelatedObject<ObservationOrder>("ObservationOrderUid"); } set { SetRelatedObject("ObservationOrderUid", value); } }
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        /// <summary>
        /// Unlike the properties above, this reads the other table: the VisitProcedure rows whose
        /// own RelAttachmentGroupUid column relates them to this row.
        /// </summary>
        public IEntityObjectList<VisitProcedure> VisitProcedureOrderActionRelAttachmentGroup { get { return GetRelatedObjects<VisitProcedure>("RelAttachmentGroupUid"); } }
    }

    public class RelAttachmentGroupFactory : ObjectFactory<RelAttachmentGroup>
    {
        public RelAttachmentGroupFactory(ObjectContext context) : base(context) { }
    }
}
