/*
 * Adds two extension overloads that turn a patient portal message DTO into a
 * MessageSurveyCreationDto and hand it to the creator's own CreateNewMessageSurvey. The first
 * copies ids from the nested parts of an IcPatientPortalMessageDto. The second fills defaults and
 * serializes the whole DTO as the XML content.
 */
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.FrameworkBO.Messages;
using cyviRix.Prm.BusinessObject;
using System;
using Message = cyviRix.Prm.BusinessObject.Message;

using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Messages
{
    public static class IcMessageSurveyCreatorExtensions
    {
        /// <summary>
        /// Reads MessageDetail, MessageType, MessageSubType and MessageUrgency, so a null one
        /// throws NullReferenceException before the creator is called.
        /// </summary>
        public static Message CreateNewMessageSurvey(this IMessageSurveyCreator creator, Neo.Core.ObjectContext objectContext, IcPatientPortalMessageDto patientPortalMessageDto)
        {
            var messageParameters = new MessageSurveyCreationDto
            {
                PersonUid = patientPortalMessageDto.MessageDetail.PersonUid,
                MessageTypeUid = patientPortalMessageDto.MessageType.MessageTypeUid,
                MessageSubTypeUid = patientPortalMessageDto.MessageSubType.MessageSubTypeUid,
                MessageUrgencyUid = patientPortalMessageDto.MessageUrgency.MessageUrgencyUid,
                ParentMessageUid = patientPortalMessageDto.ParentMessageUid,
                ExternalMessageId = patientPortalMessageDto.MessageDetail.EncryptedValue,
                ContentAsXml = IcPatientPortalMessageDtoHelper.ToXml(patientPortalMessageDto)
            };

            return creator.CreateNewMessageSurvey(objectContext, messageParameters);
        }

        public static Message CreateNewMessageSurvey(this IMessageSurveyCreator creator,
            Neo.Core.ObjectContext objectContext, 
            PremiumPortalPatientInputMessageDto patientPortalMessageDto, Guid? messageTypeUid = default, Guid? messageUrgencyUid = default)
        {
            // A null messageTypeUid falls back to PremiumPortalPatientInputMessageType, and a null
            // urgency falls back to MessageUrgency_Routine. ParentMessageUid is Guid.Empty.
            // ExternalMessageId gets EncryptedValue only while EncryptedValueIsRequired is true,
            // which is its default; otherwise it is null.
            var messageParameters = new MessageSurveyCreationDto
            {
                PersonUid = patientPortalMessageDto.PersonUid,
                MessageTypeUid = messageTypeUid ?? SystemGuid.PremiumPortalPatientInputMessageType,
                MessageSubTypeUid = patientPortalMessageDto.MessageSubTypeUid,
                MessageUrgencyUid = messageUrgencyUid ?? SystemGuid.MessageUrgency_Routine,
                ParentMessageUid = Guid.Empty,
                ExternalMessageId = patientPortalMessageDto.EncryptedValueIsRequired ? patientPortalMessageDto.EncryptedValue : null,
                ContentAsXml = XmlSerializerWithMinifier<PremiumPortalPatientInputMessageDto>.ToXml(
                    patientPortalMessageDto, true),
            };


            return creator.CreateNewMessageSurvey(objectContext, messageParameters);
        }
    }
}
