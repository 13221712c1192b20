using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SecurityUserGroup : EntityObject
    {
    }

    public class SecurityUserGroupFactory : ObjectFactory<SecurityUserGroup>
    {
        public SecurityUserGroupFactory(ObjectContext context) : base(context) { }
    }
}
