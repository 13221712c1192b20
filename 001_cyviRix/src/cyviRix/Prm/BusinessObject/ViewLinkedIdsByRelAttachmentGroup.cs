using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewLinkedIdsByRelAttachmentGroup : EntityObject
    {
        public Guid ObservationOrderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientProviderRelationshipUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientReferralUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelAttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
