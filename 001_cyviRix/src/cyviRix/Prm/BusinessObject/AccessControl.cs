/*
 * Maps an access-control entry that ties a permission value to a security key on a named object
 * under a parent object, with a factory for querying entries.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AccessControl : EntityObject
    {
        public string ObjectName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ObjectUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ParentObjectUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Raw integer whose bits the SecurityMask property wraps. Assigning a mask replaces this
        /// whole value.
        /// </summary>
        public int Permission { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid SecurityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>The Permission bits as a mask.</summary>
        public SecurityMask SecurityMask { get { return new SecurityMask(Permission); } set { Permission = value.Mask; } }
    }

    public class AccessControlFactory : ObjectFactory<AccessControl>
    {
        public AccessControlFactory(ObjectContext context) : base(context) { }
    }
}
