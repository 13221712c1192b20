/*
 * Turns an incoming portal message into a stored message, or reports why it could not.
 * CreateDralanoMessage is the only public entry point. It checks the practice id and resolves the
 * sender and any on-behalf-of patient into a ReceivedMsgDetails. It then stops early on a
 * duplicate external id, resolves the vendor user ids into recipient routes, and takes one of two
 * paths. Messages with attachments go through the attachment-approval creator after their files
 * are downloaded. Messages without attachments become a survey message whose content is an XML
 * rendering of an IcPatientPortalMessageDto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.FrameworkBO.Messages;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;


namespace FrameworkBO.Server.InteliChart.Messages
{
    public class IcSecureMessageService : IIcSecureMessageService
    {
        private readonly IInteliChartLogger _logger;
        private readonly IIcMessageLookupService _messageLookupService;
        private readonly IMessageSurveyCreator _messageSurveyCreator;
        private readonly IIcMessageDownloadAttachments _messageDownloadAttachments;
        private readonly MessageUserService _messageUserService;
        private readonly IIcAttachmentApprovalMessageCreator _attachmentApprovalMessageCreator;
        private readonly IVendorPracticeIdService _vendorPracticeIdService;
        private readonly IMessageUrgencyService _messageUrgencyService;

        /// <summary>
        /// Only stores the injected collaborators. Each one is used per call and no state is kept
        /// between messages.
        /// </summary>
        public IcSecureMessageService(IInteliChartLogger logger, IIcMessageLookupService messageLookupService, IMessageSurveyCreator messageSurveyCreator, 
            IIcMessageDownloadAttachments messageDownloadAttachments, MessageUserService messageUserService, 
            IIcAttachmentApprovalMessageCreator attachmentApprovalMessageCreator, IVendorPracticeIdService vendorPracticeIdService, IMessageUrgencyService messageUrgencyService)
        {
            _messageLookupService = messageLookupService;
            _messageSurveyCreator = messageSurveyCreator;
            _messageDownloadAttachments = messageDownloadAttachments;
            _messageUserService = messageUserService;
            _attachmentApprovalMessageCreator = attachmentApprovalMessageCreator;
            _vendorPracticeIdService = vendorPracticeIdService;
            _logger = logger;
            _messageUrgencyService = messageUrgencyService;
        }

        /// <summary>
        /// A failed validation returns Success = false. A duplicate returns Success = true with
        /// IsDuplicateMessage, so the caller can treat a resend as handled without creating a
        /// second message. The duplicate check needs MessageSubTypeUid, so it must run after the
        /// details are built. Recipients are resolved only for messages that will really be
        /// created. Only the path without attachments fills in IsNewMessage and MessageUid in the
        /// result.
        /// </summary>
        public IcCreatePortalMessageResult CreateDralanoMessage(ObjectContext objectContext, IcMessageDto messageDto, Guid msgSubtype, PayloadContext payloadContext)
        {
            var msgDetails = CreateReceivedMsgDetailsIfMessageValidates(objectContext, messageDto, msgSubtype, payloadContext);
            if (msgDetails == null)
            {
                return new IcCreatePortalMessageResult { Success = false };
            }

            if (IsDuplicateMessage(objectContext, msgDetails))
            {
                return new IcCreatePortalMessageResult { Success = true, IsDuplicateMessage = true };
            }

            msgDetails.Recipients = BuildListOfRecipients(objectContext, msgDetails);

            return !messageDto.Attachments.Any() 
                ? CreateNewMessageWithoutAttachment(objectContext, msgDetails) 
                : CreateNewMessageWithAttachment(objectContext, msgDetails);
        }

        /// <summary>
        /// The approval DTO is built first and then overwritten with the download results. The
        /// subtype it gets from the details is replaced by the with-attachment subtype. Attachments
        /// are downloaded under the on-behalf-of patient when there is one, otherwise under the
        /// sender, which matches the DTO's PersonUid.
        /// </summary>
        private IcCreatePortalMessageResult CreateNewMessageWithAttachment(ObjectContext objectContext, ReceivedMsgDetails msgDetails)
        {
            var messageCreationDto = CreateAttachmentApprovalMessageCreationDto(msgDetails);
            var downloadedAttachments = _messageDownloadAttachments.Download(objectContext, 
                msgDetails.OnBehalfOfSendPersonUid ?? msgDetails.SendPersonUid, 
                msgDetails.ExternalMessageId, 
                msgDetails.MessageDto.Attachments);
            UpdateCreationDtoWithAttachmentDetails(messageCreationDto, downloadedAttachments);
            var message = _attachmentApprovalMessageCreator.Create(objectContext, messageCreationDto);

            _messageUserService.CreateMessageUserForEachRecipient(objectContext, message, msgDetails.Recipients);

            return new IcCreatePortalMessageResult
            {
                Success = true,
                MessageRecipients = msgDetails.Recipients
            };
        }

        private AttachmentApprovalMessageCreationDto CreateAttachmentApprovalMessageCreationDto(ReceivedMsgDetails msgDetails)
        {
            return new AttachmentApprovalMessageCreationDto
            {
                PersonUid = msgDetails.OnBehalfOfSendPersonUid ?? msgDetails.SendPersonUid,
                MessageTypeUid = SystemGuid.AAMessageType,
                MessageSubTypeUid = msgDetails.MessageSubTypeUid,
                ExternalMessageId = msgDetails.ExternalMessageId,
                Content = msgDetails.MessageDto.Body
            };
        }

        /// <summary>
        /// Setting MessageSubTypeUid here overrides whatever subtype the caller passed. Every
        /// message with attachments is therefore stored under the same subtype, whatever subtype
        /// was used for the duplicate check.
        /// </summary>
        private static void UpdateCreationDtoWithAttachmentDetails(AttachmentApprovalMessageCreationDto aaCreationDto, IcDownloadAttachmentResult downloadedAttachments)
        {
            aaCreationDto.RelAttachmentGroupUid = downloadedAttachments.RelAttachmentGroupUid;
            aaCreationDto.MessageNoteText = downloadedAttachments.MessageNoteText;
            aaCreationDto.MessageSubTypeUid = SystemGuid.PremiumPortalMessageWithAttachmentMessageSubType;
        }

        /// <summary>
        /// PersonUid is the patient the message is about (the on-behalf-of patient if resolved).
        /// SenderUid and SenderName always describe the sending patient. Urgency comes from the
        /// subtype, so the subtype must already be settled by GetMessageSubType.
        /// </summary>
        private IcCreatePortalMessageResult CreateNewMessageWithoutAttachment(ObjectContext objectContext, ReceivedMsgDetails msgDetails)
        {
            var surveyCreationDto = new MessageSurveyCreationDto()
            {
                PersonUid = msgDetails.OnBehalfOfSendPersonUid ?? msgDetails.SendPersonUid,
                SenderUid = msgDetails.SendPersonUid,
                SenderName = msgDetails.SenderName,
                MessageTypeUid = SystemGuid.PremiumPortalPatientInputMessageType,
                MessageSubTypeUid = msgDetails.MessageSubTypeUid,
                ExternalMessageId = msgDetails.ExternalMessageId,
                MessageUrgencyUid = _messageUrgencyService.GetMessageUrgencyByMessageSubtype(objectContext, msgDetails.MessageSubTypeUid)
            };
            // Must run before CreateNewMessageSurvey. It fills both ContentAsXml and, as a side
            // effect, surveyCreationDto.ParentMessageUid.
            CreateContentForSurveyMessageXml(objectContext, msgDetails, surveyCreationDto);
            var message = _messageSurveyCreator.CreateNewMessageSurvey(objectContext, surveyCreationDto);

            _messageUserService.CreateMessageUserForEachRecipient(objectContext, message, msgDetails.Recipients);
            // Recipients is never null after BuildListOfRecipients, but the count still falls back
            // to 0.
            _logger.Instance().InfoFormat("New Portal Message Created SendingPatient {0} OnBehalfOfPatient {1} MessageSubTypeUid {2} ExternalMessageId {3} MessageUid {4} Recipient Count {5}", msgDetails.SendPersonUid, msgDetails.OnBehalfOfSendPersonUid, msgDetails.MessageSubTypeUid, surveyCreationDto.ExternalMessageId, message.MessageUid, msgDetails.Recipients?.Count ?? 0);

            return new IcCreatePortalMessageResult
            {
                Success = true,
                IsNewMessage = true,
                MessageUid = message.MessageUid,
                MessageRecipients = msgDetails.Recipients
            };
        }

        /// <summary>
        /// The validation result is added to the payload context before success is checked, so
        /// failed messages are recorded as well. A null return is the failure signal that
        /// CreateDralanoMessage tests.
        /// </summary>
        private ReceivedMsgDetails CreateReceivedMsgDetailsIfMessageValidates(ObjectContext objectContext, IcMessageDto messageDto, Guid msgSubtype, PayloadContext payloadContext)
        {
            var validationResult = ValidateCreateUpdateParameters(objectContext, messageDto);

            payloadContext.AddPayloadUpdateIdentifier(validationResult, PollingDetailsUpdateType.Person);
            return validationResult.IsSuccess ? CreateReceivedMsgDetails(msgSubtype, messageDto, validationResult) : null;
        }

        /// <summary>
        /// If no sender patient was found, SendPersonUid becomes Guid.Empty and the name falls back
        /// to the sender name in the incoming DTO. The on-behalf-of values stay null when that
        /// patient was not resolved. The encrypted message id becomes the external id used for
        /// duplicate detection.
        /// </summary>
        private ReceivedMsgDetails CreateReceivedMsgDetails(Guid msgSubtype, IcMessageDto messageDto, UpdateValidationResult validationResult)
        {
            var senderId = validationResult.GetVendorUpdateId(VendorUpdateIdType.PersonId);
            var onBehalfOfSenderId = validationResult.GetVendorUpdateId(VendorUpdateIdType.OnBehalfOfPersonId);
            var senderName = senderId != null && senderId.Id != Guid.Empty ? senderId.Name : messageDto.FromSenderName;
            return new ReceivedMsgDetails
            {
                MessageDto = messageDto,
                SenderName = senderName,
                SendPersonUid = senderId?.Id ?? Guid.Empty,
                OnBehalfOfSendPersonUid = onBehalfOfSenderId?.Id,
                OnBehalfOfSenderName = onBehalfOfSenderId?.Name,
                ExternalMessageId = messageDto.Id.EncryptedValue,
                MessageSubTypeUid = GetMessageSubType(msgSubtype)
            };
        }

        /// <summary>
        /// Only a practice id mismatch makes validation fail. An unknown sender is only logged and
        /// the message still goes through with no sender id. An unknown on-behalf-of patient is
        /// logged as an error, and the message stays with the sender. The on-behalf-of lookup is
        /// skipped when its id equals the sender's id, and that comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        private UpdateValidationResult ValidateCreateUpdateParameters(ObjectContext objectContext, IcMessageDto inputMessage)
        {
            if (!ValidateVendorPracticeId(inputMessage))
            {
                return CreateErrorResult($"MessageFromPatient Validate Error VendorPracticeId not valid - VendorPracticeId: {inputMessage.PracticeOfInterestVendorId} VendorPersonId: {inputMessage.FromVendorPersonId}.");
            }

            var patient = LookupPatient(objectContext, inputMessage.FromVendorPersonId);
            if (patient == null)
            {
                _logger.Instance().Info($"MessageFromPatient Validate Error PersonUid not specified or undefined, PersonUid {inputMessage.FromVendorPersonId}.");
            }

            Patient onBehalfOfPatient = null;
            if (!string.IsNullOrWhiteSpace(inputMessage.OnBehalfOfVendorPersonId) && !inputMessage.OnBehalfOfVendorPersonId.Equals(inputMessage.FromVendorPersonId))
            {
                onBehalfOfPatient = LookupOnBehalfOfPatient(objectContext, inputMessage);
                if (onBehalfOfPatient == null)
                {
                    _logger.Instance().Error($"MessageFromPatient Validate Error OnBehalfOfPerson not found, OnBehalfOfPersonUid {inputMessage.OnBehalfOfVendorPersonId} Routing to VendorPersonId: {inputMessage.FromVendorPersonId}.");
                }
            }

            return CreateValidationResult(patient, onBehalfOfPatient);
        }

        /// <summary>
        /// The comparison ignores case using invariant culture, so "ABC" and "abc" match. Two null
        /// values also compare as equal under string.Equals.
        /// </summary>
        private bool ValidateVendorPracticeId(IcMessageDto inputMessage)
        {
            return string.Equals(inputMessage.PracticeOfInterestVendorId,
                _vendorPracticeIdService.VendorPracticeId(), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// The blank check repeats the caller's condition, so this method also returns null when
        /// called on its own.
        /// </summary>
        private Patient LookupOnBehalfOfPatient(ObjectContext objectContext, IcMessageDto inputMessage)
        {
            if (string.IsNullOrWhiteSpace(inputMessage.OnBehalfOfVendorPersonId))
            {
                return null;
            }

            return LookupPatient(objectContext, inputMessage.OnBehalfOfVendorPersonId);
        }

        /// <summary>
        /// Logs at error level and returns a failed result that carries the message text. It adds
        /// no ids, so CreateReceivedMsgDetails is never reached for it.
        /// </summary>
        private UpdateValidationResult CreateErrorResult(string errorMessage)
        {
            _logger.Instance().Error(errorMessage);
            return new UpdateValidationResult(false, null)
            {
                IsSuccess = false,
                ResultMessage = errorMessage
            };
        }

        /// <summary>
        /// Always reports success. A patient that is not found simply leaves its id type absent,
        /// which CreateReceivedMsgDetails reads back as null.
        /// </summary>
        private static UpdateValidationResult CreateValidationResult(Patient patient, Patient onBehalfOfPatient)
        {
            var result = new UpdateValidationResult(false, null)
            {
                IsSuccess = true
            };
            if (patient != null)
            {
                result.AddId(VendorUpdateIdType.PersonId, patient.PersonUid, patient.Person.FullDisplayName);
            }

            if (onBehalfOfPatient != null)
            {
                result.AddId(VendorUpdateIdType.OnBehalfOfPersonId,  onBehalfOfPatient.PersonUid, onBehalfOfPatient.Person.FullDisplayName);
            }

            return result;
        }

        /// <summary>
        /// A message counts as a duplicate when one already exists with the same external id under
        /// the same subtype. The same external id under a different subtype is treated as new.
        /// </summary>
        private bool IsDuplicateMessage(ObjectContext objectContext, ReceivedMsgDetails msgDetails)
        {
            var message = _messageLookupService.GetMessageByExternalMessageId(objectContext, msgDetails.ExternalMessageId, msgDetails.MessageSubTypeUid);
            if (message == null)
            {
                return false;
            }

            _logger.Instance().InfoFormat("Duplicate Portal Message Received Patient {0} MessageSubTypeUid {1} EncryptedValue {2} MessageUid {3}", msgDetails.SendPersonUid, msgDetails.MessageSubTypeUid, msgDetails.ExternalMessageId, message.MessageUid); 
            return true;
        }

        /// <summary>
        /// Each vendor id is tried first as a person and then as a user group, so a GUID matching a
        /// person never reaches the group lookup. Inactive matches are still added as recipients
        /// but do not count as active. If none are active, the registration user group is added
        /// after them. For example, ids for one inactive person and one unknown GUID give [inactive
        /// person, registration group]. Blank and unresolvable ids are dropped silently.
        /// </summary>
        private List<RouteByIdentifier> BuildListOfRecipients(ObjectContext objectContext, ReceivedMsgDetails msgDetails)
        {
            var activeRecipients = 0;
            var recipients = new List<RouteByIdentifier>();
            foreach (var user in msgDetails.MessageDto.ToVendorUserList)
            {
                if (string.IsNullOrWhiteSpace(user))
                {
                    continue;
                }

                var (route, isInactive) = GetRouteByIdentifierForUser(objectContext, user);
                if (route == null)
                {
                    (route, isInactive)  =  GetRouteByIdentifierForUserGroup(objectContext, user);
                }

                if (route != null)
                {
                    recipients.Add(route);
                    if (!isInactive)
                    {
                        activeRecipients++;
                    }
                }
            }

            if (activeRecipients > 0 && recipients.Any())
            {
                return recipients;
            }
            
            recipients.Add(new RouteByIdentifier
            {
                IsUser = false,
                Id = SystemGuid.USERGROUP_REGISTRATION,
                Name = "USERGROUP_REGISTRATION"
            });
            return recipients;
        }

        private (RouteByIdentifier, bool) GetRouteByIdentifierForUser(ObjectContext objectContext, string vendorUserId)
        {
            // A non-GUID id returns no route. The inactive flag in the pair is ignored whenever
            // the route is null.
            if (!Guid.TryParse(vendorUserId, out var userId))
            {
                return (null, true);
            }
            var user = objectContext.GetObject<Person>(userId);
            if (user == null)
            {
                return (null, true);
            }
            var route = new RouteByIdentifier
            {
                IsUser = true,
                Id = userId,
                Name = user.FullName
            };
            // The route carries the person's current Inactive flag. BuildListOfRecipients uses it
            // only to decide whether the registration fallback is needed.
            return (route, user.Inactive);
        }

        private (RouteByIdentifier, bool) GetRouteByIdentifierForUserGroup(ObjectContext objectContext, string vendorUserId)
        {
            if (!Guid.TryParse(vendorUserId, out var userGroupId))
            {
                return (null, true);
            }

            // Same rules as the person lookup, but Id is taken from the loaded group's
            // UserGroupUid rather than the parsed value.
            var userGroup = objectContext.GetObject<ListUserGroup>(userGroupId);
            if (userGroup == null)
            {
                return (null, true);
            }
            var route = new RouteByIdentifier
            {
                IsUser = false,
                Id = userGroup.UserGroupUid,
                Name = userGroup.Name
            };
            return (route, userGroup.Inactive);
        }

        private void CreateContentForSurveyMessageXml(ObjectContext objectContext, ReceivedMsgDetails msgDetails, MessageSurveyCreationDto surveyCreationDto)
        {
            // The DTO is serialized to XML with namespaces stripped and stored as a string. The
            // survey creator receives only this text as content.
            var messageXml = CreatePatientPortalMessageDto(objectContext, msgDetails.MessageDto, surveyCreationDto, msgDetails.Recipients).ToXElementWithoutNamespaces().ToString();
            surveyCreationDto.ContentAsXml = messageXml;
        }

        private IcPatientPortalMessageDto CreatePatientPortalMessageDto(ObjectContext objectContext, IcMessageDto messageDto, MessageSurveyCreationDto surveyCreationDto, List<RouteByIdentifier> recipients)
        {
            // Writes ParentMessageUid back onto the creation DTO, so the stored message and its
            // XML agree on the parent. A missing or unmatched reply id gives Guid.Empty.
            surveyCreationDto.ParentMessageUid = GetParentMessageId(objectContext, messageDto.ReplyMessageId?.EncryptedValue);

            // To is the first entry of ToList. With the registration fallback that is the
            // registration group, unless an inactive match came before it.
            var toList = CreateToList(recipients);
            var patientPortalMessageDto = new IcPatientPortalMessageDto
            {
                ParentMessageUid = surveyCreationDto.ParentMessageUid,
                MessageType =
                {
                    MessageTypeUid = surveyCreationDto.MessageTypeUid,
                },
                MessageSubType =
                {
                    MessageSubTypeUid = surveyCreationDto.MessageSubTypeUid
                },
                From =
                {
                    FromIsPerson = true,
                    FromUid = surveyCreationDto.SenderUid,
                    FromName = surveyCreationDto.SenderName
                },
                ToList = toList,
                To = toList?[0] ?? new IcPatientPortalMessageTo(),
                MessageHeader =
                {
                    Text = messageDto.Subject
                },
                MessageBody =
                {
                    Text = messageDto.Body
                },
                MessageDetail = new IcPatientPortalMessageDetail
                {
                    Direction = IcPatientPortalMessageDetail.MessageDirectionType.Incoming,
                    ReplyMessageId = GetGuidFromEncryptedValue(messageDto.ReplyMessageId?.EncryptedValue).ToString(),
                    EncryptedValue = surveyCreationDto.ExternalMessageId,
                    PersonUid = surveyCreationDto.PersonUid
                },
                MessageUrgency = new IcPatientPortalMessageUrgency
                {
                    MessageUrgencyUid = surveyCreationDto.MessageUrgencyUid
                }
            };

            // Must run after the object initializer, because it fills the two date and time fields
            // the initializer leaves unset.
            SetMessageDateTime(messageDto, patientPortalMessageDto);

            return patientPortalMessageDto;
        }

        /// <summary>
        /// A missing or DateTime.MinValue create date is replaced by the current time. Both
        /// branches format the same way with the current culture: "M/d/yyyy" has no leading zeros,
        /// and "h:mm:ss tt" turns 14:05:09 into "2:05:09 PM" under an English culture. ToLocalTime
        /// treats a value of unspecified kind as UTC, and leaves a value already of local kind
        /// unchanged.
        /// </summary>
        private void SetMessageDateTime(IcMessageDto messageDto, IcPatientPortalMessageDto patientPortalMessageDto)
        {
            if (messageDto.CreateDate is null || messageDto.CreateDate == DateTime.MinValue)
            {
                var createDate = DateTime.Now;
                var localDate = createDate.ToLocalTime();
                patientPortalMessageDto.SentDate = localDate.ToString("M/d/yyyy");
                patientPortalMessageDto.SentTime = localDate.ToString("h:mm:ss tt");
                return;
            }
            var dateTime = messageDto.CreateDate.Value;
            var localStamp = dateTime.ToLocalTime();
            patientPortalMessageDto.SentDate = localStamp.ToString("M/d/yyyy");
            patientPortalMessageDto.SentTime = localStamp.ToString("h:mm:ss tt");
        }

        /// <summary>
        /// Guid.Empty means the caller passed no subtype, so it falls back to the general question
        /// subtype. Duplicate checks, urgency and the stored message all use the result.
        /// </summary>
        private Guid GetMessageSubType(Guid msgSubtype)
        {
            return msgSubtype != Guid.Empty ? msgSubtype : SystemGuid.PremiumPortalGeneralQuestionMessageSubType;
        }

        /// <summary>
        /// Parents are looked up only under the general question subtype. A reply to a message
        /// stored under another subtype therefore gets no parent.
        /// </summary>
        private Guid GetParentMessageId(ObjectContext objectContext, string encryptedValue)
        {
            if (string.IsNullOrWhiteSpace(encryptedValue))
            {
                return Guid.Empty;
            }

            var parentMessage = _messageLookupService.GetMessageByExternalMessageId(objectContext, encryptedValue,
                SystemGuid.PremiumPortalGeneralQuestionMessageSubType);
            return parentMessage?.MessageUid ?? Guid.Empty;
        }

        private Guid GetGuidFromEncryptedValue(string encryptedValue)
        {
            if (Guid.TryParse(encryptedValue, out var replyMessageUid))
            {
                return replyMessageUid;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Routes with Guid.Empty ids are left out of the addressee list, though they stay in the
        /// recipient list used for message users.
        /// </summary>
        private List<IcPatientPortalMessageTo> CreateToList(IEnumerable<RouteByIdentifier> recipients)
        {
            return recipients
                .Where(recipient => recipient.Id != Guid.Empty)
                .Select(recipient => new IcPatientPortalMessageTo
                {
                    ToIsPerson = recipient.IsUser,
                    ToUid = recipient.Id,
                    ToName = recipient.Name
                })
                .ToList();
        }

        /// <summary>
        /// Returns null for null or empty input and for non-GUID text, including whitespace.
        /// Otherwise the result is whatever the context holds for that GUID as a Patient, and null
        /// is treated as not found.
        /// </summary>
        private Patient LookupPatient(ObjectContext objectContext, string personId)
        {
            if (string.IsNullOrEmpty(personId))
            {
                return null;
            }

            if (!Guid.TryParse(personId, out var personUid))
            {
                return null;
            }

            return objectContext.GetObject<Patient>(personUid);
        }


        /// <summary>
        /// Per-call working state passed between the private steps. It is never shared between
        /// messages.
        /// </summary>
        private class ReceivedMsgDetails
        {
            public Guid SendPersonUid { get; set; }
            public string SenderName { get; set; }
            /// <summary>
            /// Stays null unless an on-behalf-of patient was found and differs from the sender.
            /// Callers use ?? to fall back to SendPersonUid.
            /// </summary>
            public Guid? OnBehalfOfSendPersonUid { get; set; }
            public string OnBehalfOfSenderName { get; set; }
            public string ExternalMessageId { get; set; }
            public Guid MessageSubTypeUid { get; set; }
            public IcMessageDto MessageDto { get; set; }
            /// <summary>
            /// Starts empty. CreateDralanoMessage replaces it with the resolved list before either
            /// creation path reads it.
            /// </summary>
            public List<RouteByIdentifier> Recipients { get; set; } = new List<RouteByIdentifier>();
        }
    }
}
