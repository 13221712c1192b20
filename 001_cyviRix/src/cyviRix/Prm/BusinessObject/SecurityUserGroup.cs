/*
 * Holds one access control entry that links a user group or user to an object by their uids, with
 * its permission bits stored as an int and exposed as a SecurityMask.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SecurityUserGroup : EntityObject
    {
        public string ObjectName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ObjectUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ParentObjectUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SecurityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SecurityUserGroupUid { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid UserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserPRMUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Each read builds a new SecurityMask from the stored int, so changing a flag on it stores
        /// nothing until it is assigned back; the setter stores only its Mask and needs a non-null
        /// value.
        /// </summary>
        public SecurityMask Permission { get { return new SecurityMask(GetValue<int>()); } set { SetValue(value.Mask); } }
    }

    public class SecurityUserGroupFactory : ObjectFactory<SecurityUserGroup>
    {
        public SecurityUserGroupFactory(ObjectContext context) : base(context) { }
    }
}
