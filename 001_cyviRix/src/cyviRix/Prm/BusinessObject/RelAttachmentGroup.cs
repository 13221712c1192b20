using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelAttachmentGroup : EntityObject
    {
        public Message Message { get { return GetRelatedObject<Message>("MessageUid"); } set { SetRelatedObject("MessageUid", value); } }
        public ObservationOrder ObservationOrder { get { return GetRelatedObject<ObservationOrder>("ObservationOrderUid"); } set { SetRelatedObject("ObservationOrderUid", value); } }
        public IEntityObjectList<VisitProcedure> VisitProcedureOrderActionRelAttachmentGroup { get { return GetRelatedObjects<VisitProcedure>("OrderActionRelAttachmentGroupUid"); } }
    }

    public class RelAttachmentGroupFactory : ObjectFactory<RelAttachmentGroup>
    {
        public RelAttachmentGroupFactory(ObjectContext context) : base(context) { }
    }
}
