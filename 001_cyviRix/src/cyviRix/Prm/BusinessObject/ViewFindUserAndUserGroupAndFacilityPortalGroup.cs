using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindUserAndUserGroupAndFacilityPortalGroup : EntityObject
    {
    }

    public class ViewFindUserAndUserGroupAndFacilityPortalGroupFactory : ObjectFactory<ViewFindUserAndUserGroupAndFacilityPortalGroup>
    {
        public ViewFindUserAndUserGroupAndFacilityPortalGroupFactory(ObjectContext context) : base(context) { }
    }
}
