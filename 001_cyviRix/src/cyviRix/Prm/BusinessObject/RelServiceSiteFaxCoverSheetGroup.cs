/*
 * An entity whose only exposed column is FaxCoverSheetGroupUid, with a factory that creates and
 * queries it within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelServiceSiteFaxCoverSheetGroup : EntityObject
    {
        public Guid FaxCoverSheetGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelServiceSiteFaxCoverSheetGroupFactory : ObjectFactory<RelServiceSiteFaxCoverSheetGroup>
    {
        public RelServiceSiteFaxCoverSheetGroupFactory(ObjectContext context) : base(context) { }
    }
}
