/*
 * Records an access entry on a visit for a user or a user group. User and UserGroup each read
 * their related object through the matching Uid key, and the factory runs lookups within an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitAccess : EntityObject
    {
        public UserPRM User { get { return GetRelatedObject<UserPRM>("UserUid"); } set { SetRelatedObject("UserUid", value); } }
        public ListUserGroup UserGroup { get { return GetRelatedObject<ListUserGroup>("UserGroupUid"); } set { SetRelatedObject("UserGroupUid", value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class VisitAccessFactory : ObjectFactory<VisitAccess>
    {
        public VisitAccessFactory(ObjectContext context) : base(context) { }
    }
}
