/*
 * Exposes a named security permission row with its Uid and permission mask.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewSecurityPermission : EntityObject
    {
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Each read wraps the stored int in a new SecurityMask, and only assigning back stores
        /// value.Mask. Altering a returned mask without assigning it back changes nothing stored.
        /// </summary>
        public SecurityMask PermissionMask { get { return new SecurityMask(GetValue<int>()); } set { SetValue(value.Mask); } }
        public Guid Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ViewSecurityPermissionFactory : ObjectFactory<ViewSecurityPermission>
    {
        public ViewSecurityPermissionFactory(ObjectContext context) : base(context) { }
    }
}
