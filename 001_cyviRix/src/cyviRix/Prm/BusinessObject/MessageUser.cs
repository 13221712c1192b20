/*
 * Links a message to a user or user group and records who last changed the link and when. The
 * Message property resolves the linked message through the same MessageUid key that is stored
 * beside it as a Guid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageUser : EntityObject
    {
        public Guid MessageUserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CoalesceUserUidUserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsDetached { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Goes through GetRelatedObject and SetRelatedObject with the "MessageUid" key instead of
        /// GetValue, so it yields the related Message entity rather than the raw Guid.
        /// </summary>
        public Message Message { get { return GetRelatedObject<Message>("MessageUid"); } set { SetRelatedObject("MessageUid", value); } }
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class MessageUserFactory : ObjectFactory<MessageUser>
    {
        public MessageUserFactory(ObjectContext context) : base(context) { }
    }
}
