/*
 * Holds one link row that joins a RelAttachmentGroup to an attachment group and to an order, a
 * patient–provider relationship and a referral. Each link is held as a Uid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewLinkedIdsByRelAttachmentGroup : EntityObject
    {
        public Guid AttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ObservationOrderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientProviderRelationshipUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientReferralUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// RelAttachmentGroupUid is the link row's own Uid. The other Uids point at the records it
        /// joins.
        /// </summary>
        public Guid RelAttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
