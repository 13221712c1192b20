using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelServiceSiteUserGroup : EntityObject
    {
    }

    public class RelServiceSiteUserGroupFactory : ObjectFactory<RelServiceSiteUserGroup>
    {
        public RelServiceSiteUserGroupFactory(ObjectContext context) : base(context) { }
    }
}
