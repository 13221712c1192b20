using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelServiceSiteFaxCoverSheetGroup : EntityObject
    {
    }

    public class RelServiceSiteFaxCoverSheetGroupFactory : ObjectFactory<RelServiceSiteFaxCoverSheetGroup>
    {
        public RelServiceSiteFaxCoverSheetGroupFactory(ObjectContext context) : base(context) { }
    }
}
