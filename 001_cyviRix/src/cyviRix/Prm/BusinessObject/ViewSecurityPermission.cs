using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewSecurityPermission : EntityObject
    {
    }

    public class ViewSecurityPermissionFactory : ObjectFactory<ViewSecurityPermission>
    {
        public ViewSecurityPermissionFactory(ObjectContext context) : base(context) { }
    }
}
