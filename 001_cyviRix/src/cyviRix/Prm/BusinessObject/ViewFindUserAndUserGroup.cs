using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindUserAndUserGroup : EntityObject
    {
    }

    public class ViewFindUserAndUserGroupFactory : ObjectFactory<ViewFindUserAndUserGroup>
    {
        public ViewFindUserAndUserGroupFactory(ObjectContext context) : base(context) { }
    }
}
