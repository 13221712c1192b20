/*
 * Handles a portal message that could not be delivered to the patient. MessageDeliveryFailed opens
 * its own object context and rebuilds the portal message DTO from the survey XML of the message.
 * It creates a routine warning task message carrying the send time, recipient, sender, subject and
 * body, marks the original message uncompleted, and saves. The task goes to the sending user when
 * one is known, and otherwise to the clinical administrators group. If the message, its survey
 * record or the XML can't be read, nothing is created or saved.
 */
using System;
using System.Linq;
using System.Text;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.FrameworkBO.Messages;
using static cyviRix.FrameworkBO.Messages.TaskMessageCreator;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Messages {
    public class IcMessageToPatientDeliveryFailure : IIcMessageToPatientDeliveryFailure {
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IIcMessageLookupService _messageLookupService;
        private readonly ITaskMessageCreator _taskMessageCreator;

        public IcMessageToPatientDeliveryFailure(IAppServerDbContext dbContextProvider,
            IIcMessageLookupService messageLookupService, ITaskMessageCreator taskMessageCreator) {
            _dbContextProvider = dbContextProvider;
            _messageLookupService = messageLookupService;
            _taskMessageCreator = taskMessageCreator;
        }

        public void MessageDeliveryFailed(Guid messageUid) {
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("MessageDeliveryFailed")) {
                var (icMessage, message, messageCreationDateTime) = GetOriginalMessage(objectContext, messageUid);
                if (icMessage == null) {
                    return;
                }

                // Only the two line-break tag forms are turned into newlines, so "Hi<br/>Bye"
                // becomes "Hi" and "Bye" on separate lines; any other HTML is left as is.
                var messageDetails = icMessage.MessageBody.Text.Replace("<br/>", "\n").Replace("<br>", "\n");
                var taskMessageDto = new TaskMessageCreatorDto() {
                    Description = CreateMessageDescription("", icMessage, messageCreationDateTime),
                    MessageDetails = messageDetails,
                    MessageSubTypeUid = SystemGuid.PremiumPatientPortalWarningMessageSubType,
                    Urgency = SystemGuid.MessageUrgency_Routine,
                    NotificationRecipients = GetRecipients(icMessage)
                };
                // The new task and the uncompleted state of the original message are persisted
                // together by the single SaveChanges call that follows.
                _taskMessageCreator.CreateTaskMessage(objectContext, taskMessageDto);
                message.Uncomplete();
                objectContext.SaveChanges(true);
            }
        }

        private string CreateMessageDescription(string header, IcPatientPortalMessageDto messageDto,
         string messageCreationDateTime) {
            var stringBuilder = new StringBuilder(header);
            stringBuilder.Append("Undeliverable Patient Portal Message: sent at " + messageCreationDateTime +
                                 " To: " + messageDto.ToList[0]?.ToName);
            stringBuilder.Append(" From: " + messageDto.From?.FromName);
            stringBuilder.Append(" Subject: " + messageDto.MessageHeader?.Text);
            return stringBuilder.ToString();
        }

        private TaskMessageNotificationRecipients GetRecipients(IcPatientPortalMessageDto messageDto){
            var recipients = new TaskMessageNotificationRecipients();
            // A sender with a non-empty uid receives the task alone; the administrators group is
            // used only when the sender is missing or has an empty uid.
            if(messageDto.From != null && messageDto.From.FromUid != Guid.Empty){
                recipients.Users.Add(messageDto.From.FromUid);
                return recipients;
            }
            recipients.Groups.Add(SystemGuid.USERGROUP_CLINICALADMINISTRATORS);
            return recipients;
        }

        private (IcPatientPortalMessageDto messageDto, Message message, string messageCreationDateTime)
            GetOriginalMessage(ObjectContext objectContext, Guid messageUid) {
            var message = _messageLookupService.GetMessage(objectContext, messageUid);
            var messageSurvey = message?.MessageSurveyMessage;
            // A missing message or survey record returns a null DTO, so the caller creates no
            // task.
            if (messageSurvey == null) {
                return (null, message, null);
            }

            try {
                var message2 = IcPatientPortalMessageDtoHelper.FromXml(messageSurvey.MessageXml);
                // The creation time is converted to local time and formatted as
                // month/day/four-digit year with 12-hour clock and AM/PM.
                var messageCreationDateTime = message.CreatedDateTime.ToLocalTime().ToString("M/d/yyyy h:mm:ss tt");
                return (message2, message, messageCreationDateTime);
            }
            catch {
                return (null, message, null);
            }
        }
    }
}
