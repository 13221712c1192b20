/*
 * Turns a patient-portal input DTO into a message survey. CreateDralanoMessage validates the
 * input, then looks for a not-completed message of the same patient and subtype whose
 * ExternalMessageId equals the DTO's EncryptedValue. If one is found, its XML is rewritten;
 * otherwise a new message is created. A new message gets an urgency from its subtype, is routed to
 * recipients by subtype and patient, and gets one message-user record per recipient. Nothing here
 * calls SaveChanges, so every change stays in the caller's ObjectContext until the caller saves
 * it.
 */
namespace FrameworkBO.Server.InteliChart.Messages
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using cyviRix.Framework.Xml;
    using cyviRix.Prm.BusinessObject;
    using cyviRix.FrameworkBO.Messages;
    using cyviRix.FrameworkBO.DravaTo.Messages;
    using cyviRix.FrameworkBO.DravaTo.Models;
    using cyviRix.FrameworkBO.Interfaces.Messages;
    using cyviRix.FrameworkBO.ServerLogging.Interfaces;
    using cyviRix.FrameworkBO.Interfaces.Intelichart;
    using Neo.Core;

    public class InteliChartMessageService : IInteliChartMessageService
    {
        /// <summary>
        /// Whitelist checked by ValidateCreateUpdateParameters and handed out by
        /// GetSupportedUpdateMessageSubTypes. A subtype that is not listed here is rejected even if
        /// the rest of the input is valid. Being static, this one list is shared by every service
        /// instance.
        /// </summary>
        private static readonly IEnumerable<Guid> SupportedUpdateMessageSubTypes = new List<Guid>()
        {
            SystemGuid.PremiumPortalDemographicsSubType,
            SystemGuid.PremiumPortalFamilyHistorySubType,
            SystemGuid.PremiumPortalSocialHistorySubType,
            SystemGuid.PremiumPortalMedicalHistorySubType,
            SystemGuid.PremiumPortalPatientSelfRegistrationSubType
        };

        private readonly IIcMessageRoutingService _messageRoutingService;
        private readonly IIcMessageLookupService _messageLookupService;
        private readonly IMessageSurveyCreator _messageSurveyCreator;
        private readonly MessageUserService _messageUserService;
        private readonly IMessageUrgencyService _messageUrgencyService;
        private readonly IInteliChartLogger _logger;

        public InteliChartMessageService(
            IInteliChartLogger logger, 
            IIcMessageLookupService messageLookupService, 
            IIcMessageRoutingService messageRoutingService, 
            IMessageSurveyCreator messageSurveyCreator, 
            MessageUserService messageUserService, 
            IMessageUrgencyService messageUrgencyService)
        {
            this._messageRoutingService = messageRoutingService;
            this._messageLookupService = messageLookupService;
            this._messageSurveyCreator = messageSurveyCreator;
            this._messageUserService = messageUserService;
            this._logger = logger;
            this._messageUrgencyService = messageUrgencyService;
        }

        public IEnumerable<Guid> GetSupportedUpdateMessageSubTypes()
        {
            // Returns the shared static list itself, typed only as IEnumerable<Guid>.
            return SupportedUpdateMessageSubTypes;
        }

        /// <summary>
        /// Validation runs first, so GetNotCompletedMessagesForPatient, which throws on an empty
        /// subtype, is never reached with one. On a validation failure a default-constructed result
        /// is returned with none of its properties set, and the reason is only logged. When an
        /// existing message is updated, the result has IsNewMessage false and carries no
        /// recipients.
        /// </summary>
        public IcCreatePortalUpdateMessageResult CreateDralanoMessage(ObjectContext oc, PremiumPortalPatientInputMessageDto inputMessage)
        {
            if (!this.ValidateCreateUpdateParameters(inputMessage))
            {
                return new IcCreatePortalUpdateMessageResult();
            }

            // Yields null whenever EncryptedValue is blank, so such inputs always create a new
            // message. For self-registration PersonUid may still be Guid.Empty here, and the
            // lookup then searches with Guid.Empty as the person.
            Message existingMessage = this.GetExistingPatientInputMessageByEncryptedValue(oc, inputMessage.PersonUid, inputMessage.MessageSubTypeUid, inputMessage.EncryptedValue);
            if (existingMessage == null)
            {
                return this.CreateNewDralanoMessage(oc, inputMessage);
            }

            return this.UpdateExistingDralanoMessage(existingMessage, inputMessage);
        }

        /// <summary>
        /// Overwrites the stored XML with a fresh serialization of the new input, so nothing from
        /// the old XML is kept. Urgency, routing and message users are left as they were.
        /// </summary>
        private IcCreatePortalUpdateMessageResult UpdateExistingDralanoMessage(Message message, PremiumPortalPatientInputMessageDto inputMessage)
        {
            message.MessageSurveyMessage.MessageXml = this.CreateContentForMessageXml(inputMessage);
            this._logger.Instance().InfoFormat("Updated Existing DravaTo Portal Message: personUid: {0} MessageSubTypeUid {1} Variant {2} MessageUid {3} EncryptedValue: {4}", message.PersonUid, inputMessage.MessageSubTypeUid, inputMessage.Variant, message.MessageUid, inputMessage.EncryptedValue);

            return new IcCreatePortalUpdateMessageResult()
            {
                Success = true,
                IsNewMessage = false,
                MessageUid = message.MessageUid
            };
        }

        private IcCreatePortalUpdateMessageResult CreateNewDralanoMessage(ObjectContext objectContext, PremiumPortalPatientInputMessageDto inputMessage)
        {
            // Urgency is resolved before the survey exists because CreateNewMessageSurvey takes it
            // as an argument.
            Guid messageUrgency = this._messageUrgencyService.GetMessageUrgencyByMessageSubtype(objectContext, inputMessage.MessageSubTypeUid);

            Message message = this._messageSurveyCreator.CreateNewMessageSurvey(objectContext, inputMessage, default(Guid?), messageUrgency);
            // Routing reads subtype and person from the created message rather than from the
            // input, so it has to run after creation.
            IcMessageRecipients messageRecipients = this.CreateMessageUserForEachRecipient(objectContext, message);
            // Recipients?.Count ?? 0 logs 0 when routing returns no recipient list.
            this._logger.Instance().InfoFormat(
                "DravaTo Portal Message Created Patient {0} MessageSubTypeUid {1} Variant {2} EncryptedValue {3} MessageUid {4} MessageRoutingId {5} Recipient Count {6}",
                inputMessage.PersonUid,
                inputMessage.MessageSubTypeUid,
                inputMessage.Variant,
                inputMessage.EncryptedValue,
                message.MessageUid,
                messageRecipients.MessageRoutingId,
                messageRecipients.Recipients?.Count ?? 0);

            return new IcCreatePortalUpdateMessageResult()
            {
                Success = true,
                IsNewMessage = true,
                MessageUid = message.MessageUid,
                MessageRecipients = messageRecipients,
            };
        }

        /// <summary>
        /// Returns the routing result unchanged so the caller can report MessageRoutingId and the
        /// recipients that message users were created for.
        /// </summary>
        private IcMessageRecipients CreateMessageUserForEachRecipient(ObjectContext objectContext, Message message)
        {
            IcMessageRecipients messageRecipients = this.GetMessageRecipients(objectContext, message);
            this._messageUserService.CreateMessageUserForEachRecipient(
                objectContext,
                message,
                messageRecipients.Recipients);

            return messageRecipients;
        }

        /// <summary>
        /// Serializes the whole input DTO object, not just its Content string.
        /// </summary>
        private string CreateContentForMessageXml(PremiumPortalPatientInputMessageDto inputMessage)
        {
            return XmlSerializerWithMinifier<PremiumPortalPatientInputMessageDto>.ToXml(inputMessage, true);
        }

        private IcMessageRecipients GetMessageRecipients(ObjectContext objectContext, Message message)
        {
            IcMessageRoutingRequest messageRoutingRequest = new IcMessageRoutingRequest()
            {
                MessageSubTypeId = message.MessageSubTypeUid,
                PatientId = message.PersonUid
            };

            return this._messageRoutingService.GetMessageRoutingRecipients(objectContext, messageRoutingRequest);
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, each logging an error. The
        /// order is: person required (except for self-registration), subtype set, subtype
        /// whitelisted, EncryptedValue present when the DTO requires it, and Content present.
        /// Content uses IsNullOrEmpty, so whitespace-only content passes, whereas EncryptedValue
        /// uses IsNullOrWhiteSpace.
        /// </summary>
        private bool ValidateCreateUpdateParameters(PremiumPortalPatientInputMessageDto inputMessage)
        {
            if (this.IsPersonUidRequired(inputMessage) && inputMessage.PersonUid == Guid.Empty)
            {
                this._logger.Instance().ErrorFormat("CreatePortalUpdateMessage Validate Error PersonUid not specified, PersonUid {0}", inputMessage.PersonUid);
                return false;
            }

            if (inputMessage.MessageSubTypeUid == Guid.Empty)
            {
                this._logger.Instance().ErrorFormat("CreatePortalUpdateMessage Validate Error MessageSubTypeUid not specified, PersonUid {0} MessageSubTypeUid {1}", inputMessage.PersonUid, inputMessage.MessageSubTypeUid);
                return false;
            }

            if (!SupportedUpdateMessageSubTypes.Contains(inputMessage.MessageSubTypeUid))
            {
                this._logger.Instance().ErrorFormat("CreatePortalUpdateMessage Validate Error not supported MessageSubType, personUid {0} messageSubTypeUid {1}", inputMessage.PersonUid, inputMessage.MessageSubTypeUid);
                return false;
            }

            if (inputMessage.EncryptedValueIsRequired && string.IsNullOrWhiteSpace(inputMessage.EncryptedValue))
            {
                this._logger.Instance().ErrorFormat("CreatePortalUpdateMessage Validate Error EncryptedValue not specified, PersonUid {0} MessageSubTypeUid {1}", inputMessage.PersonUid, inputMessage.MessageSubTypeUid);
                return false;
            }

            if (string.IsNullOrEmpty(inputMessage.Content))
            {
                this._logger.Instance().ErrorFormat("CreatePortalUpdateMessage Validate Error content not sepcified, personUid {0} messageSubTypeUid {1}", inputMessage.PersonUid, inputMessage.MessageSubTypeUid);
                return false;
            }

            return true;
        }

        private bool IsPersonUidRequired(PremiumPortalPatientInputMessageDto inputMessage)
        {
            // Self-registration is the only subtype exempt from the PersonUid check.
            if (inputMessage.MessageSubTypeUid == SystemGuid.PremiumPortalPatientSelfRegistrationSubType)
            {
                // The patient does not exist at the time of the registration complete message is created
                return false;
            }

            return true;
        }

        private Message GetExistingPatientInputMessageByEncryptedValue(ObjectContext oc, Guid personUid, Guid messageSubTypeUid, string encryptedValue)
        {
            if (string.IsNullOrWhiteSpace(encryptedValue))
            {
                return null;
            }

            // The list arrives newest first by CreatedDateTime, and that order decides which
            // message wins when several share one ExternalMessageId.
            IList<Message> messages = this._messageLookupService.GetNotCompletedMessagesForPatient(oc, personUid, messageSubTypeUid);

            Message existingMessage = this.ApplyEncryptedValueFilter(messages, encryptedValue);
            return existingMessage;
        }

        /// <summary>
        /// Returns the first message in list order whose ExternalMessageId equals the value,
        /// ignoring case under the current culture. For example, if "AbC" is stored on two
        /// not-completed messages, the more recently created one is returned. The blank check
        /// repeats the caller's, so the method also holds up when called on its own.
        /// </summary>
        private Message ApplyEncryptedValueFilter(IEnumerable<Message> messages, string encryptedValue)
        {
            if (string.IsNullOrWhiteSpace(encryptedValue))
            {
                return null;
            }

            foreach (Message existingMessage in messages)
            {
                if (encryptedValue.Equals(existingMessage.ExternalMessageId, StringComparison.CurrentCultureIgnoreCase))
                {
                    return existingMessage;
                }
            }

            return null;
        }
    }
}
