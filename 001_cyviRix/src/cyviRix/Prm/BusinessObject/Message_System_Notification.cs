using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Message_System_Notification : Message
    {
        public Guid Message_System_NotificationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public new MessageSystemNotificationData MessageDataXML { get { return MessageDataXml.Of<MessageSystemNotificationData>(this, GetValue<string>()); } }

        /// <summary>Assigns the message to the user or user group of the find row (a MessageUser row keyed by this message).</summary>
        public void AddAssignedToUserOrGroup(ViewFindUserAndUserGroup userOrUserGroup)
        {
            MessageUser messageUser = Context.CreateObject<MessageUser>();
            messageUser.MessageUid = Message_System_NotificationUid;
            Guid uid = new Guid(userOrUserGroup.UId.ToString());
            if (userOrUserGroup.UserGroupType == "User")
                messageUser.UserUid = uid;
            else
                messageUser.UserGroupUid = uid;
        }
    }
}
