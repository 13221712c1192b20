/*
 * Creates a task-type message with its MessageTask note and a MessageUser row for each user and
 * group recipient, all in the given ObjectContext. IsValid runs first. When it fails the method
 * returns silently and creates nothing. Urgency falls back to Routine, and the description serves
 * both as message header and as the start of the task note.
 */
using System;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Messages
{
    public class TaskMessageCreator : ITaskMessageCreator
    {
        public void CreateTaskMessage(
            ObjectContext objectContext,
            TaskMessageCreatorDto creatorDto)
        {
            // An invalid DTO returns before any object is created, and the caller gets no error or
            // result to check.
            if(!IsValid(creatorDto)) { return; }

            var message = objectContext.CreateObject<Message>();
            message.MessageTypeUid = SystemGuid.TaskMessageType;
            message.MessageSubTypeUid = creatorDto.MessageSubTypeUid;
            // Guid.Empty falls back to Routine; the DTO already defaults to Routine, so this only
            // matters if a caller clears it.
            message.MessageUrgencyUid = creatorDto.Urgency != Guid.Empty ? creatorDto.Urgency : SystemGuid.MessageUrgency_Routine;

            CreateMessageTask(objectContext: objectContext,
                message: message,
                description: creatorDto.Description,
                messageDetails: creatorDto.MessageDetails);


            // IsValid already proved NotificationRecipients is non-null, so only the Users and
            // Groups lists need null checks here.
            if (creatorDto.NotificationRecipients.Users?.Count > 0)
            {
                foreach (Guid userId in creatorDto.NotificationRecipients.Users)
                {
                    CreateMessageUser(
                        objectContext: objectContext,
                        messageUid: message.MessageUid,
                        userGroupId: userId);
                }
            }

            if (creatorDto.NotificationRecipients.Groups?.Count > 0)
            {
                foreach (Guid groupId in creatorDto.NotificationRecipients.Groups)
                {
                    CreateMessageUser(
                        objectContext: objectContext,
                        messageUid: message.MessageUid,
                        userGroupId: groupId,
                        isGroup: true);
                }
            }
        }

        /// <summary>
        /// Valid means a non-empty subtype, a non-blank description and at least one user or group
        /// recipient. A DTO with both lists empty or null is rejected.
        /// </summary>
        private bool IsValid(TaskMessageCreatorDto creatorDto)
        {
            if (creatorDto.MessageSubTypeUid == Guid.Empty)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(creatorDto.Description))
            {
                return false;
            }

            if (creatorDto.NotificationRecipients?.Users?.Count > 0)
            {
                return true;
            }

            if (creatorDto.NotificationRecipients?.Groups?.Count > 0)
            {
                return true;
            }

            return false;
        }

        private static void CreateMessageTask(ObjectContext objectContext,
            Message message, string description,
            string messageDetails)
        {
            var msgTask = objectContext.CreateObject<MessageTask>(message.MessageUid);
            msgTask.MessageUid = message.MessageUid;
            msgTask.Note = CreateNoteText(description: description, messageDetails: messageDetails);
            // The header takes the bare description, while the note may also carry the details.
            message.Header = description;
        }

        /// <summary>
        /// With details "Potassium high" and description "Check labs", the note is "Check labs \n\n
        /// Potassium high". Blank details give just the description, or "" when it is null. A null
        /// description with details gives the separator followed by the details.
        /// </summary>
        private static string CreateNoteText(string description, string messageDetails = null)
        {
            return string.IsNullOrWhiteSpace(messageDetails)
                ? description ?? ""
                : description + " \n\n " + messageDetails;
        }

        /// <summary>
        /// userGroupId holds a user id unless isGroup is true, in which case it is stored as a
        /// group id.
        /// </summary>
        private void CreateMessageUser(
            ObjectContext objectContext,
            Guid messageUid,
            Guid userGroupId,
            bool isGroup = false)
        {
            var msgUser = objectContext.CreateObject<MessageUser>();
            if (isGroup)
            {
                msgUser.UserGroupUid = userGroupId;
            }
            else
            {
                msgUser.UserUid = userGroupId;
            }

            msgUser.MessageUid = messageUid;
        }

        /// <summary>
        /// Defaults are the warning message subtype, Routine urgency and empty recipient lists.
        /// Callers must still set Description and add at least one recipient, or IsValid rejects
        /// the DTO.
        /// </summary>
        public class TaskMessageCreatorDto
        {
            public string Description { get; set; }

            public string MessageDetails { get; set; }

            public Guid MessageSubTypeUid { get; set; } = SystemGuid.PremiumPatientPortalWarningMessageSubType;

            public Guid Urgency { get; set; } = SystemGuid.MessageUrgency_Routine;

            public TaskMessageNotificationRecipients NotificationRecipients { get; set; } = new TaskMessageNotificationRecipients();
        }
    }
}
