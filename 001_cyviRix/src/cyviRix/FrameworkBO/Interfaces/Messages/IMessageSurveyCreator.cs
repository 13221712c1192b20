/*
 * Builds a new survey message from a creation DTO, and maps a message subtype to a patient reason
 * text.
 */
using cyviRix.FrameworkBO.Messages;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Messages
{
    public interface IMessageSurveyCreator
    {
        Message CreateNewMessageSurvey(ObjectContext objectContext, MessageSurveyCreationDto surveyCreationDto);
        string GetPatientReason(Guid messageSubType, string defaultReason = "Patient Question");
    }
}
