/*
 * Reads a patient portal message's survey XML as a DTO for sending, and writes send results back
 * into that XML afterwards. Each public call opens and disposes its own object context.
 * GetPatientPortalMessageToSend returns null for an empty id or for a message without survey XML.
 * Otherwise it fills in missing outbound detail fields and persists the XML only when something
 * changed. UpdatePatientPortalMessage reloads the message by the response's MessageId, optionally
 * uncompletes it, copies the reply id and send outcome into the DTO, appends a result entry,
 * rewrites the XML and saves.
 */
using cyviRix.Framework;
using cyviRix.Framework.Extensions;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class IcPatientPortalMessageLookup : IIcPatientPortalMessageLookup
    {
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly Messages.IIcMessageLookupService _messageLookupService;

        public IcPatientPortalMessageLookup(IAppServerDbContext dbContextProvider, Messages.IIcMessageLookupService messageLookupService)
        {
            _dbContextProvider = dbContextProvider;
            _messageLookupService = messageLookupService;
        }

        public IcPatientPortalMessageDto GetPatientPortalMessageToSend(Guid messageId)
        {
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(Infrastructure.TraceLocationService.TraceLocation()))
            {
                if (messageId == Guid.Empty)
                {
                    return null;
                }

                var (message, messageSurvey) = GetMessageSurvey(objectContext, messageId);
                // The null-conditional check covers both a message that was not found (its survey
                // is then null) and a survey that has no XML.
                if (messageSurvey?.MessageXml == null)
                {
                    return null;
                }

                var patientPortalMessageDto = messageSurvey.GetMessageDto(false);

                // message is non-null here, because messageSurvey was read through
                // message?.MessageSurveyMessage and is non-null.
                bool modifiedMessageDtoFields = UpdateMessageDetailBeforeSendingIfNeeded(objectContext, patientPortalMessageDto, message.PersonUid);
                // Saving only when a field changed avoids writing the XML back on every send.
                if (modifiedMessageDtoFields)
                {
                    SaveUpdatedMessageSurvey(objectContext, patientPortalMessageDto, messageSurvey);
                }

                return patientPortalMessageDto;
            }
        }

        public void UpdatePatientPortalMessage(IcSendMessageToPatientResponse response, bool unCompleteMessage)
        {
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(Infrastructure.TraceLocationService.TraceLocation()))
            {
                var message = _messageLookupService.GetMessage(objectContext, response.MessageId);
                var messageSurvey = message?.MessageSurveyMessage;
                // Returns without saving if the message or its survey is missing. It also returns
                // without saving, below, if the stored XML yields no DTO.
                if (messageSurvey == null) return;

                var patientPortalMessageDto = IcPatientPortalMessageDtoHelper.FromXml(messageSurvey.MessageXml);
                if (patientPortalMessageDto == null) return;

                if (unCompleteMessage)
                {
                    message.Uncomplete();
                }

                // A blank reply id leaves the existing ExternalMessageId untouched rather than
                // clearing it.
                if (!string.IsNullOrWhiteSpace(response.ReplyMessageId))
                {
                    message.ExternalMessageId = response.ReplyMessageId;
                }

                ApplyUpdatesToMessage(patientPortalMessageDto, response);

                // The DTO edits live only in memory until they are written back into the survey
                // XML and the context is saved.
                messageSurvey.UpdateMessageXml(patientPortalMessageDto);
                objectContext.SaveChanges();
            }
        }

        /// <summary>
        /// DateTime.MinValue is treated as no sent time, so the stored sent date and time are kept
        /// in that case. HasBeenSent, TryAgainLater and ReplyMessageId are overwritten on every
        /// call, even with false or null. Results is appended to, so each response adds one entry
        /// to the history.
        /// </summary>
        private void ApplyUpdatesToMessage(IcPatientPortalMessageDto patientPortalMessageDto, IcSendMessageToPatientResponse response)
        {
            if (response.SentTime != DateTime.MinValue)
            {
                (patientPortalMessageDto.SentDate, patientPortalMessageDto.SentTime) = response.SentTime.FormatAsLocalTimeDateAndTime();
            }

            patientPortalMessageDto.MessageDetail.HasBeenSent = response.Success;
            patientPortalMessageDto.MessageDetail.TryAgainLater = response.TryAgainLater;
            patientPortalMessageDto.MessageDetail.ReplyMessageId = response.ReplyMessageId;

            var icPatientPortalMessageDetailResultData = new IcPatientPortalMessageDetailResultData
            {
                IcMessageLogUid = response.IcMessageLogUid,
                ErrorMessage = response.ErrorMessage,
                ErrorDetails = response.ErrorDetails
            };
            patientPortalMessageDto.MessageDetail.Results.Add(icPatientPortalMessageDetailResultData);
        }

        /// <summary>
        /// Returns true if any field was set. For example, a DTO with no detail gets a new detail,
        /// its direction set to Outbound and PersonUid filled from the message, and the method
        /// returns true. Any non-blank parent external id is written and counts as a change even if
        /// it is unchanged, so a reply to a parent message is saved on every call.
        /// </summary>
        private bool UpdateMessageDetailBeforeSendingIfNeeded(ObjectContext objectContext, IcPatientPortalMessageDto patientPortalMessageDto, Guid personUid)
        {
            bool modifiedMessageDtoFields = false;

            if (patientPortalMessageDto.MessageDetail == null)
            {
                patientPortalMessageDto.MessageDetail = new IcPatientPortalMessageDetail();
                modifiedMessageDtoFields = true;
            }
            if (patientPortalMessageDto.MessageDetail.Direction != IcPatientPortalMessageDetail.MessageDirectionType.Outbound)
            {
                patientPortalMessageDto.MessageDetail.Direction = IcPatientPortalMessageDetail.MessageDirectionType.Outbound;
                modifiedMessageDtoFields = true;
            }
            if (patientPortalMessageDto.MessageDetail.PersonUid == Guid.Empty)
            {
                patientPortalMessageDto.MessageDetail.PersonUid = personUid;
                modifiedMessageDtoFields = true;
            }

            var parentMessageId = _messageLookupService.GetParentMessageExternalMessageId(objectContext, patientPortalMessageDto.ParentMessageUid);
            if (!string.IsNullOrWhiteSpace(parentMessageId))
            {
                patientPortalMessageDto.MessageDetail.ParentEncryptedValue = parentMessageId;
                modifiedMessageDtoFields = true;
            }

            return modifiedMessageDtoFields;
        }

        private static void SaveUpdatedMessageSurvey(ObjectContext objectContext, IcPatientPortalMessageDto patientPortalMessageDto, MessageSurvey messageSurvey)
        {
            messageSurvey.UpdateMessageXml(patientPortalMessageDto);
            objectContext.SaveChanges();
        }

        /// <summary>
        /// The message is returned alongside its survey so the caller can read PersonUid from it.
        /// </summary>
        private (Message, MessageSurvey) GetMessageSurvey(ObjectContext objectContext, Guid messageId)
        {
            var message = _messageLookupService.GetMessage(objectContext, messageId);
            return (message, message?.MessageSurveyMessage);
        }
    }
}
