/*
 * Builds a message and a survey row from the DTO in the given context, and the survey points back
 * at the message through MessageUid. The header is taken from the DTO when it has one; otherwise
 * it is the subtype's name, or a default text when that name is blank.
 */
using System;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Messages
{
    /// <summary>
    /// Creates a survey message (a portal patient's message) for the patient, with its survey content, in the
    /// caller's context; the caller saves it.
    /// </summary>
    public class MessageSurveyCreator : IMessageSurveyCreator
    {
        public Message CreateNewMessageSurvey(ObjectContext objectContext, MessageSurveyCreationDto surveyCreationDto)
        {
            var message = new MessageFactory(objectContext).CreateObject();
            message.PersonUid = surveyCreationDto.PersonUid;
            message.MessageTypeUid = surveyCreationDto.MessageTypeUid;
            message.MessageSubTypeUid = surveyCreationDto.MessageSubTypeUid;
            message.MessageUrgencyUid = surveyCreationDto.MessageUrgencyUid;
            // Every new survey message starts with the New status, whatever the DTO holds.
            message.MessageStatusUid = SystemGuid.MessageStatusNew;
            message.ExternalMessageId = surveyCreationDto.ExternalMessageId;
            // Only a null PatientReason falls back to the subtype name; an empty string is kept as
            // the header.
            message.Header = surveyCreationDto.PatientReason ?? GetPatientReason(surveyCreationDto.MessageSubTypeUid);
            message.CreatedByUid = surveyCreationDto.SenderUid;
            message.CreatedDateTime = message.CreatedDate = DateTime.Now;
            // An empty Guid means the message has no parent, and ParentMessageUid is then left
            // unset.
            if (surveyCreationDto.ParentMessageUid != Guid.Empty)
                message.ParentMessageUid = surveyCreationDto.ParentMessageUid;

            var survey = new MessageSurveyFactory(objectContext).CreateObject();
            survey.MessageUid = message.MessageUid;
            survey.MessageXml = surveyCreationDto.ContentAsXml;
            return message;
        }

        public string GetPatientReason(Guid messageSubType, string defaultReason = "Patient Question")
        {
            // The subtype name is read in a separate short-lived context, not in the caller's
            // context.
            using (var objectContext = new ObjectContext())
            {
                var name = new ListMessageSubTypeFactory(objectContext).FindObject(messageSubType)?.Name;
                // A missing subtype or a blank name gives the default reason.
                return string.IsNullOrWhiteSpace(name) ? defaultReason : name;
            }
        }
    }
}
