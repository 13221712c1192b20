/*
 * Creates attachment-approval messages for documents by two routes and records the resulting
 * message, patient and group identifiers on the document context. The AidlDocumentContext route
 * finds the attachment type, patient and recipients itself, wraps an already-stored attachment in
 * a new attachment group and creates the message. Each failed step on that route adds one to a
 * counter in DocumentStats and returns a failure result. The KnO2MessageContext route takes
 * patient and recipients from the message context, always falls back to the processed-document
 * type, and builds the group from the document's bytes. On both routes the group is created before
 * the message, and message users are created after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.InteliChart.Messages;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Services.Attachments.Interfaces;
using cyviRix.FrameworkBO.Services.Attachments.Models;
using cyviRix.Prm.BusinessObject;
using Message = cyviRix.Prm.BusinessObject.Message;
using Neo.Core;
using Neo.Extensions;
using Patient = cyviRix.Prm.BusinessObject.Patient;

namespace FrameworkBO.Server.AiDocumentLinking.Services
{
    /// <summary>
    /// Every collaborator is supplied through the constructor and kept read-only, so one instance
    /// can be reused across documents while holding no per-document state.
    /// </summary>
    public class AidlAttachmentApprovalService : IAidlAttachmentApprovalService
    {
        private readonly IAttachmentCreationService _attachmentCreationService;
        private readonly IIcAttachmentApprovalMessageCreator _attachmentApprovalMessageCreator;
        private readonly IMessageUserService _messageUserService;
        private readonly IAidlRecipientService _aidlRecipientService;
        private readonly IAiDlPatientService _patientService;
        private readonly IAiDocumentLinkingLogger _logger;

        public AidlAttachmentApprovalService(
            IAttachmentCreationService attachmentCreationService,
            IIcAttachmentApprovalMessageCreator attachmentApprovalMessageCreator,
            IMessageUserService messageUserService,
            IAidlRecipientService aidlRecipientService,
            IAiDlPatientService patientService,
            IAiDocumentLinkingLogger logger)
        {
            _attachmentCreationService = attachmentCreationService;
            _attachmentApprovalMessageCreator = attachmentApprovalMessageCreator;
            _messageUserService = messageUserService;
            _aidlRecipientService = aidlRecipientService;
            _patientService = patientService;
            _logger = logger;
        }

        /// <summary>
        /// The steps run in a fixed order (category, patient, recipients, attachment group,
        /// message), and the first one that fails returns a failure. Earlier side effects stay in
        /// place when a later step fails, such as MatchedAttachmentTypeUid and the attachment's
        /// changed type.
        /// </summary>
        public CommandResult<Message> CreateAttachmentApprovalMessage(
            ObjectContext objectContext,
            AidlConfigDto configDto,
            AidlDocumentContext documentContext)
        {
            ListAttachmentType attachmentType = GetAttachmentType(objectContext, documentContext);
            if (attachmentType == null)
            {
                // GetAttachmentType returns null when the summary category is blank, or when no
                // active type matches and the processed-document fallback lookup also yields null.
                documentContext.DocumentStats.NoCategory++;
                return CommandResult.Failure<Message>("Category not found");
            }

            // This is set before the patient lookup, so the matched type stays on the context even
            // when a later step fails.
            documentContext.MatchedAttachmentTypeUid = attachmentType.AttachmentTypeUid;

            (Patient patient, string patientLogs) patientResult = _patientService.GetPatientByMatchingValues(objectContext, documentContext);
            var patient = patientResult.patient;
            if (patient == null)
            {
                documentContext.DocumentStats.NoPatient++;
                // The patient service returns its own log text, and it is written only when that
                // text is not blank.
                if (!String.IsNullOrWhiteSpace(patientResult.patientLogs))
                {
                    _logger.Instance().Info($"GetPatientByMatchingValues (Not Found) {patientResult.patientLogs}");
                }
                return CommandResult.Failure<Message>("No matching patient found");
            }

            var recipients = _aidlRecipientService.GetRecipients(objectContext, configDto, patient, documentContext);
            if (recipients.Count == 0)
            {
                documentContext.DocumentStats.NoRecipientAtAll++;
                return CommandResult.Failure<Message>("No matching message recipient found");
            }

            // This step runs after recipients are confirmed, so a document with no recipients
            // never gets an attachment group.
            var relAttachmentGroup = CreateRelAttachmentGroupForExistingAttachment(
                objectContext,
                documentContext,
                patient,
                attachmentType
            );
            if (relAttachmentGroup == null)
            {
                documentContext.DocumentStats.AttachmentGroupCreationFailed++;
                return CommandResult.Failure<Message>("Attachment Group creation failed");
            }

            // Message users are created right after the message, using the recipient list resolved
            // above.
            var message = CreateMessage(objectContext, patient, relAttachmentGroup);
            _messageUserService.CreateMessageUserForEachRecipient(objectContext, message, recipients);

            // If the creator returned no message, MessageUid is recorded as Guid.Empty, while the
            // patient and group identifiers are still filled in.
            documentContext.MessageAAMetaData = new AidMessageMetaData
            {
                MessageUid = message?.MessageUid ?? Guid.Empty,
                PatientUid = patient.PersonUid,
                AttachmentGroupUid = relAttachmentGroup.AttachmentGroupUid,
                RelAttachmentGroupUid = relAttachmentGroup.RelAttachmentGroupUid
            };

            // The Message is converted implicitly to CommandResult<Message>.
            return message;
        }

        private Message CreateMessage(
            ObjectContext objectContext,
            Patient patient,
            RelAttachmentGroup relAttachmentGroup)
        {
            // Only the message type is set here. The KnO2 route also sets the patient-input
            // subtype.
            var creationData = new FrameworkBO.Server.InteliChart.Models.AttachmentApprovalMessageCreationDto
            {
                PersonUid = patient.PersonUid,
                MessageTypeUid = SystemGuid.AAMessageType,
                RelAttachmentGroupUid = relAttachmentGroup.RelAttachmentGroupUid,
            };

            return _attachmentApprovalMessageCreator.Create(objectContext, creationData);
        }

        /// <summary>
        /// Reuses the attachment stored under documentContext.AttachmentUid rather than uploading
        /// content. The group name falls back from the document file name to the attachment's Name,
        /// then to its FileName. For example, a null document file name with attachment Name "scan"
        /// gives "scan".
        /// </summary>
        private RelAttachmentGroup CreateRelAttachmentGroupForExistingAttachment(
            ObjectContext objectContext,
            AidlDocumentContext documentContext,
            Patient patient,
            ListAttachmentType attachmentType)
        {
            Attachment attachment = objectContext.GetObject<Attachment>(documentContext.AttachmentUid);
            SetAttachmentType(attachment, attachmentType);

            var attachmentGroupData = new AttachmentGroupCreationData
            {
                PersonUid = patient.PersonUid,
                AttachmentGroupName = documentContext?.DocumentData.FileName ?? attachment.Name ?? attachment.FileName,
                AttachmentGroupNote = documentContext?.Summary?.SummaryText,
                AttachmentTypeUid = attachmentType.AttachmentTypeUid,
                AttachmentsToCreateList = new()
                {
                    new AttachmentCreationData()
                }
            };

            // The existing attachment's uid is passed together with the group data, which holds a
            // single default AttachmentCreationData entry.
            return _attachmentCreationService.CreateRelAttachmentGroupForExistingAttachment(objectContext, documentContext.AttachmentUid, attachmentGroupData);
        }

        private void SetAttachmentType(Attachment attachment, ListAttachmentType attachmentType)
        {
            // The property is assigned only when the reference differs, so an attachment that
            // already has this type is left untouched.
            if (attachment.AttachmentType != attachmentType)
            {
                attachment.AttachmentType = attachmentType;
            }
        }

        /// <summary>
        /// This route updates no DocumentStats counters. Its only failure result is for a null
        /// message, and the recipients come ready-made from messageContext.
        /// </summary>
        public CommandResult<Message> CreateAttachmentApprovalMessage(
            ObjectContext objectContext,
            KnO2MessageContext messageContext)
        {
            var attachmentTypeUid = DetermineAttachmentTypeUid(objectContext, messageContext);
            var relAttachmentGroup = CreateRelAttachmentGroup(objectContext, messageContext, attachmentTypeUid);

            var message = CreateApprovalMessage(objectContext, messageContext, relAttachmentGroup);
            if (message == null)
            {
                return CommandResult.Failure<Message>("Unable to create message");
            }

            // The group is created before the message exists, so it is linked back to the message
            // here, once the message uid is known.
            relAttachmentGroup.MessageUid = message.MessageUid;

            _messageUserService.CreateMessageUserForEachRecipient(objectContext, message, messageContext.Recipients);

            messageContext.DocumentContext.MessageAAMetaData = new AidMessageMetaData
            {
                MessageUid = message.MessageUid,
                PatientUid = messageContext.PatientMetaData.PatientUid,
                AttachmentGroupUid = relAttachmentGroup?.AttachmentGroupUid ?? Guid.Empty,
                RelAttachmentGroupUid = relAttachmentGroup?.RelAttachmentGroupUid ?? Guid.Empty
            };

            return CommandResult.Success(message);
        }

        /// <summary>
        /// Returns AttachmentTypeProcessedDocument in three cases: the document context is not an
        /// AidlDocumentContext, no type is found, or the found type has an empty uid. For example,
        /// category "Lab" with no active match makes GetAttachmentType load the processed-document
        /// type itself, so the same uid is returned.
        /// </summary>
        public Guid DetermineAttachmentTypeUid(
            ObjectContext objectContext,
            KnO2MessageContext messageContext)
        {
            if (messageContext.DocumentContext is AidlDocumentContext context)
            {
                ListAttachmentType attachmentType = GetAttachmentType(objectContext, context);
                if (attachmentType == null)
                {
                    return SystemGuid.AttachmentTypeProcessedDocument;
                }
                
                if(attachmentType.AttachmentTypeUid == Guid.Empty)
                {
                    return SystemGuid.AttachmentTypeProcessedDocument;
                }

                return attachmentType.AttachmentTypeUid;
            }

            return SystemGuid.AttachmentTypeProcessedDocument;
        }

        private RelAttachmentGroup CreateRelAttachmentGroup(
            ObjectContext context,
            KnO2MessageContext messageContext,
            Guid attachmentTypeUid)
        {
            // The group is named after the message subject, and its note is the document summary
            // text.
            var attachmentGroupData = new AttachmentGroupCreationData
            {
                AttachmentGroupName = messageContext.Subject,
                AttachmentGroupNote = BuildAttachmentGroupNote(messageContext),
                AttachmentTypeUid = attachmentTypeUid,
                PersonUid = messageContext.PatientMetaData.PatientUid,
                AttachmentsToCreateList = CreateAttachmentList(context, messageContext, attachmentTypeUid)
            };

            return _attachmentCreationService.CreateRelAttachmentGroupFromCreationData(context, attachmentGroupData);
        }

        private List<AttachmentCreationData> CreateAttachmentList(
            ObjectContext context,
            KnO2MessageContext messageContext,
            Guid attachmentTypeUid)
        {
            var attachments = new List<AttachmentCreationData>();

            // With no document context, the group is created with no attachments.
            if (messageContext?.DocumentContext == null)
            {
                return attachments;
            }

            // The content type is fixed as "PDF" whatever the file name, and the raw document
            // bytes become the new attachment's content.
            var attachment = new AttachmentCreationData
            {
                AttachmentContentType = "PDF",
                AttachmentTypeUid = attachmentTypeUid,
                FullFileName = messageContext.DocumentContext.DocumentData.FileName,
                ByteContent = messageContext.DocumentContext.DocumentData.Content,
            };

            attachments.Add(attachment);

            return attachments;
        }

        private Message CreateApprovalMessage(
            ObjectContext context,
            KnO2MessageContext messageContext,
            RelAttachmentGroup attachmentGroup)
        {
            // The patient-input subtype marks messages created on the KnO2 route.
            var creationData = new FrameworkBO.Server.InteliChart.Models.AttachmentApprovalMessageCreationDto
            {
                PersonUid = messageContext.PatientMetaData.PatientUid,
                MessageTypeUid = SystemGuid.AAMessageType,
                MessageSubTypeUid = SystemGuid.AAMessagePatientInputSubType,
                RelAttachmentGroupUid = attachmentGroup.RelAttachmentGroupUid
            };

            return _attachmentApprovalMessageCreator.Create(context, creationData);
        }

        private String BuildAttachmentGroupNote(KnO2MessageContext messageContext)
        {
            // Requires DocumentContext and its Summary to be non-null.
            return messageContext.DocumentContext.Summary.SummaryText;
        }

        /// <summary>
        /// Looks up an active ListAttachmentType whose Name equals the summary category and takes
        /// the first match. When nothing matches, it falls back to the processed-document type, so
        /// null comes back only for a blank category or a failed fallback lookup.
        /// </summary>
        private ListAttachmentType GetAttachmentType(ObjectContext objectContext, AidlDocumentContext documentContext)
        {
            if (String.IsNullOrWhiteSpace(documentContext?.Summary?.Category))
            {
                return null;
            }

            var qualifier = new FetchSpecification<ListAttachmentType>
            {
                Qualifier = Qualifier.Format("Name = {0} AND Inactive=0", documentContext.Summary.Category)
            };

            var attachmentTypes = objectContext.GetObjects<ListAttachmentType>(qualifier);
            var attachmentType = attachmentTypes?.FirstOrDefault();
            if (attachmentType == null)
            {
                attachmentType = objectContext.GetObject<ListAttachmentType>(SystemGuid.AttachmentTypeProcessedDocument);
            }

            return attachmentType;
        }
    }
}
