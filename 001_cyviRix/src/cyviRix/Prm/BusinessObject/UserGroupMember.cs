/*
 * Links a user group to a member, with separate keys for a member user and a member group and an
 * int UserDefined value; a factory finds such rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class UserGroupMember : EntityObject
    {
        public Guid MemberUserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MemberUserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int UserDefined { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid UserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class UserGroupMemberFactory : ObjectFactory<UserGroupMember>
    {
        public UserGroupMemberFactory(ObjectContext context) : base(context) { }
    }
}
