using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewSecurityPermission : EntityObject
    {
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public SecurityMask PermissionMask { get { return GetValue<SecurityMask>(); } set { SetValue(value); } }
    }

    public class ViewSecurityPermissionFactory : ObjectFactory<ViewSecurityPermission>
    {
        public ViewSecurityPermissionFactory(ObjectContext context) : base(context) { }
    }
}
