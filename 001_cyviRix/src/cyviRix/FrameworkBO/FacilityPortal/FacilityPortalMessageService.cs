/*
 * Handles facility portal messages: creating them, replying, completing, marking read, counting,
 * and building the list and thread views. A facility portal message keeps its conversation in
 * MessageDataXML.FacilityPortalMessageThread, where each item is one message in the thread.
 * CreateMessage, ReplyToMessage and CreateMessageThread all run ValidateFacilityPortalMessageInput
 * first. Each then appends a new item through UpdateMessageDataXml, which resolves recipients, the
 * sender, urgency, provider, program and service-site names. A message with the attachment subtype
 * is routed to CreateAAMessageFromFacilityPortalMessage instead. That path builds a plain Message
 * with a MessageAA record and an attachment group, and has no thread items. Read state is kept per
 * thread item as two flags, one for facility portal users and one for PRM/DralanoNow users.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AppService.Core.Models.Attachments;
using AppService.Core.Models.Common;
using AppService.Core.Models.FacilityPortal;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Security;
using AppService.Core.Models.Users;
using AppService.Core.Repositories;
using AppService.Core.Utilities;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FacilityPortal;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using Neo.Core;
using Neo.Core.Qualifiers;
using FrameworkBO.Util;

namespace cyviRix.FrameworkBO.FacilityPortal
{
    /// <summary>
    /// Holds no per-call state apart from the image-extension regex, so one instance can serve many
    /// calls. Every database access goes through the ObjectContext passed in, or the one owned by
    /// the message.
    /// </summary>
    public class FacilityPortalMessageService : IFacilityPortalMessageService
    {
        /// <summary>
        /// Matches attachment extensions that get a thumbnail. The pattern has no anchors, so it
        /// matches anywhere in the extension string, ignoring case (for example "png" or ".JPG").
        /// The TimeSpan is built from ticks, so 1000 ticks gives a 0.1 ms match timeout.
        /// </summary>
        private readonly Regex _imageTypes = new("gif|jpeg|jpg|bmp|png|tiff", RegexOptions.IgnoreCase, new TimeSpan(1000));

        /// <summary>
        /// Collects the user-group ids linked to the message's patient through active patient
        /// programs and through the patient's service site. The program groups come first, then the
        /// service-site groups, and duplicates are kept. Returns an empty list when the message,
        /// its person or the patient person is null. UpdateMessageDataXml uses this list to fill in
        /// the program and service-site names.
        /// </summary>
        public List<Guid> GetPatientProgramsAndServiceSites(Message message)
        {
            var userGroupIds = new List<Guid>();
            // The null-conditional chain means a missing message or person gives an empty result
            // rather than an exception. Once patient is non-null, message is also known to be
            // non-null, so message.Context is used directly below.
            Patient? patient = message?.Person?.PatientPerson;
            if (patient is null)
                return userGroupIds;

            // Get related PatientPrograms
            IEntityObjectList<RelPatientProgram> relPatientPrograms = patient.RelPatientProgramPatient.GetSortedList("PatientProgram.Name", SortDirection.Ascending);
            // Programs are sorted by name, so ppUids and the program user groups found from them
            // follow that order.
            if (relPatientPrograms is not null && relPatientPrograms.Any())
            {
                var ppUids = new List<Guid>();
                foreach (var relPatientProgram in relPatientPrograms)
                {
                    // A link whose expiration date is today or earlier counts as expired and is
                    // skipped. For example, an expiration of today is dropped, while one of
                    // tomorrow is kept. A link with no expiration date is always kept.
                    if (relPatientProgram.ExpirationDate.HasValue)
                        if (relPatientProgram.ExpirationDate <= DateTime.Now.Date)
                            continue;
                    ppUids.Add(relPatientProgram.PatientProgramUid);
                }

                // The first query keeps only program uids that have at least one
                // RelPatientProgramPersonWeb row. The filter is on PatientProgramUid alone. If no
                // rows come back, every program is dropped.
                if (ppUids.Any())
                {
                    // this will check to see if the progam is assigned to the patient in the search results
                    FetchSpecification fetchSpec = new FetchSpecification<RelPatientProgramPersonWeb>();
                    DynamicQualifier dq = new DynamicQualifier();
                    dq.AppendInCondition("PatientProgramUid", ppUids.ToArray());
                    fetchSpec.Qualifier = dq.Qualifer;
                    var resultsPatientPrograms = message.Context.GetObjects<RelPatientProgramPersonWeb>(fetchSpec);
                    // If the query returns nothing, the list is cleared, so the user-group lookup
                    // below is skipped entirely.
                    if (resultsPatientPrograms is null || !resultsPatientPrograms.Any())
                        ppUids.Clear();
                    else
                    {
                        // this will check to see if the programm is assigned to the patient in the search results 
                        List<Guid> validPpUids = resultsPatientPrograms.Select(x => x.PatientProgramUid).ToList();
                        // Leaves only the uids that appear in the web rows. For example, programs
                        // {A, B, C} with web rows for {A, C} leave {A, C}.
                        ppUids.RemoveAll(x => !validPpUids.Contains(x));
                    }

                    // The second query turns the surviving program uids into their linked user
                    // groups. There can be several groups per program.
                    if (ppUids.Any())
                    {
                        fetchSpec = new FetchSpecification<RelPatientProgramUserGroup>();
                        dq = new DynamicQualifier();
                        dq.AppendInCondition("PatientProgramUid", ppUids.ToArray());
                        fetchSpec.Qualifier = dq.Qualifer;
                        var relPatientProgramUserGroups = message.Context.GetObjects<RelPatientProgramUserGroup>(fetchSpec);
                        if (relPatientProgramUserGroups is not null && relPatientProgramUserGroups.Any())
                        {
                            foreach (var relPatientProgramUserGroup in relPatientProgramUserGroups)
                            {
                                userGroupIds.Add(relPatientProgramUserGroup.UserGroupUid);
                            }
                        }
                    }
                }
            }

            // Get related ServiceSites
            if ((patient.ServiceSite?.ServiceSiteUid ?? Guid.Empty) != Guid.Empty)
            {
                // this will check to see if the Service Site is assigned to the patient in the search results
                FetchSpecification fetchSpec = new FetchSpecification<RelServiceSitePersonWeb>();
                // The service site contributes groups only when at least one
                // RelServiceSitePersonWeb row exists for the site. Both queries here filter on the
                // same ServiceSiteUid.
                fetchSpec.Qualifier = Qualifier.Format("ServiceSiteUid={0}", patient.ServiceSite.ServiceSiteUid);
                var resultsServiceSites = message.Context.GetObjects<RelServiceSitePersonWeb>(fetchSpec);
                if (resultsServiceSites is not null && resultsServiceSites.Any())
                {
                    fetchSpec = new FetchSpecification<RelServiceSiteUserGroup>();
                    fetchSpec.Qualifier = Qualifier.Format("ServiceSiteUid={0}", patient.ServiceSite.ServiceSiteUid);
                    var relServiceSiteUserGroups = message.Context.GetObjects<RelServiceSiteUserGroup>(fetchSpec);
                    if (relServiceSiteUserGroups is not null && relServiceSiteUserGroups.Any())
                    {
                        foreach (var relServiceSiteUserGroup in relServiceSiteUserGroups)
                        {
                            userGroupIds.Add(relServiceSiteUserGroup.UserGroupUid);
                        }
                    }
                }
            }
            return userGroupIds;
        }

        /// <summary>
        /// Creates a new facility portal message and its first thread item. It then writes one
        /// MessageUser row for each recipient person (including the sender) and each recipient
        /// group, and returns the new MessageUid. If the subtype is the attachment subtype, the
        /// work is handed to CreateAAMessageFromFacilityPortalMessage once validation passes.
        /// Validation failures return the first validation error's message.
        /// </summary>
        public CommandResult<Guid> CreateMessage(ObjectContext objectContext, Guid currentUserId, CreateFacilityPortalMessageDto createFacilityPortalMessageDto)
        {
            CommandResult validateInputResult = ValidateFacilityPortalMessageInput(objectContext, currentUserId, createFacilityPortalMessageDto, 
                out Person? currentUserPerson, out ListMessageSubType? messageSubType);
            if (!validateInputResult.IsSuccess)
            {
                // Only the first error is passed on, because the validator returns as soon as it
                // finds one failure.
                return CommandResult.Failure<Guid>(validateInputResult.ValidationResult!.Errors[0].ErrorMessage);
            }

            // The attachment subtype branches off after validation, because validation waives the
            // subject requirement for this subtype. The AA path builds a different kind of message
            // with no thread XML.
            if (createFacilityPortalMessageDto.MessageSubTypeId == SystemGuid.FacilityPortalMessageAttachmentSubType)
            {
                return CreateAAMessageFromFacilityPortalMessage(objectContext, currentUserId, createFacilityPortalMessageDto); 
            }

            // The new object is expected to arrive with its MessageUid and MessageTypeUid already
            // assigned. The checks below turn either missing value into a failure, so nothing else
            // gets written.
            Message_Facility_Portal message = objectContext.CreateObject<Message_Facility_Portal>();
            if (message is null)
            {
                return CommandResult.Failure<Guid>("Could not create Facility Portal message.");
            }
            Guid result = message.MessageUid;
            if (result == Guid.Empty)
            {
                return CommandResult.Failure<Guid>("Message not created.");
            }
            if (message.MessageTypeUid != SystemGuid.FacilityPortalMessageType)
            {
                return CommandResult.Failure<Guid>("MessageType is not valid.");
            }
            message.MessageSubTypeUid = createFacilityPortalMessageDto.MessageSubTypeId;
            message.CreatedByUid = currentUserId;
            message.PersonUid = createFacilityPortalMessageDto.PatientId;
            // Uses the subtype name that the validator loaded. Because validation succeeded,
            // messageSubType is non-null here. The header takes the form "SubType : Subject".
            message.Header = FormatMessageHeader(messageSubType.Name, createFacilityPortalMessageDto.Subject);
            // An empty UrgencyId leaves whatever urgency the new object already has.
            if (createFacilityPortalMessageDto.UrgencyId != Guid.Empty)
            {
                message.MessageUrgencyUid = createFacilityPortalMessageDto.UrgencyId;
            }
            message.CreatedDate = NeoDate.Today;
            message.CreatedDateTime = DateTime.Now;
            if (createFacilityPortalMessageDto.DueDate.HasValue)
            {
                message.DateToBeCompleted = createFacilityPortalMessageDto.DueDate.Value; 
            }
            // The sender becomes the last reader, so a new message starts as read by its author.
            message.LastReadByUid = currentUserId;

            // Returns the index of the appended thread item, which for a new message is 0. A
            // failure here means at least one recipient id could not be resolved.
            CommandResult<int> updateMessageDataXmlResult = UpdateMessageDataXml(message, currentUserPerson, createFacilityPortalMessageDto);
            if (!updateMessageDataXmlResult.IsSuccess)
            {
                return CommandResult.Failure<Guid>(updateMessageDataXmlResult.ValidationResult!.Errors[0].ErrorMessage);
            }
            int messageThreadId = updateMessageDataXmlResult.Result;

            // Adds the sender to ToPersons only after UpdateMessageDataXml has compared the
            // recipient count with the resolved persons and groups. Adding the sender earlier
            // would make that count check fail. Because of this step, the sender also gets a
            // MessageUser row and shows up in later reply recipient lists.
            AddToPersons(message.MessageDataXML.FacilityPortalMessageThread[messageThreadId], currentUserPerson);
            // One MessageUser row per person in ToPersons, tied to the new message through its
            // uid.
            foreach (var person in message.MessageDataXML.FacilityPortalMessageThread[messageThreadId].ToPersons)
            {
                MessageUser messageUserPerson = objectContext.CreateObject<MessageUser>();
                messageUserPerson.MessageUid = result;
                messageUserPerson.UserUid = person.Uid;
                messageUserPerson.LastModifiedDate = DateTime.Now;
            }

            // One MessageUser row per recipient group, with UserGroupUid set instead of UserUid.
            foreach (var ug in message.MessageDataXML.FacilityPortalMessageThread[messageThreadId].ToUserGroups)
            {
                MessageUser messageUser = objectContext.CreateObject<MessageUser>();
                messageUser.MessageUid = result;
                messageUser.UserGroupUid = ug.Uid;
                messageUser.LastModifiedDate = DateTime.Now;
            }
            // The Guid is returned directly, so the implicit conversion produces a successful
            // CommandResult.
            return result;
        }
        /// <summary>
        /// Looks up the urgency marked as default that is not inactive. If no such row exists, it
        /// returns Guid.Empty as a successful result rather than a failure.
        /// </summary>
        public CommandResult<Guid> GetDefaultMessageUrgency(ObjectContext objectContext)
        {
            if (objectContext is null)
            {
                return CommandResult.Failure<Guid>("ObjectContext has not been initialized.");
            }

            var listMessageUrgencyFactory = new ListMessageUrgencyFactory(objectContext);
            var urgency = listMessageUrgencyFactory.FindFirst("IsDefault = {0} AND Inactive = {1}", new object[] { true, false });

            return urgency?.MessageUrgencyUid ?? Guid.Empty;
        }

        /// <summary>
        /// Builds an AA message for the attachment subtype: first an attachment group from the
        /// uploaded files, then a plain Message, MessageUser rows for the recipients, and a
        /// MessageAA record that ties the message to the group. No thread XML is written, and the
        /// header is empty. The caller is expected to have validated the input already.
        /// </summary>
        public CommandResult<Guid> CreateAAMessageFromFacilityPortalMessage( ObjectContext objectContext, Guid currentUserId, CreateFacilityPortalMessageDto createFacilityPortalMessageDto)
        {
            // The attachments are processed first, so a missing or malformed attachment returns a
            // failure before any Message object is created.
            var CreateRelAttachmentGroupResult = CreateRelAttachmentGroupFromAttachments(objectContext,currentUserId, createFacilityPortalMessageDto.Body, createFacilityPortalMessageDto.Attachments);
            if (!CreateRelAttachmentGroupResult.IsSuccess)
            {
                return CommandResult.Failure<Guid>(CreateRelAttachmentGroupResult.ValidationResult, "");
            }

            Message? message = objectContext.CreateObject<Message>();
            if (message.MessageUid == Guid.Empty)
            {
                return CommandResult.Failure<Guid>("Message not created.");
            }

            message.MessageTypeUid = SystemGuid.AAMessageType ;
            message.MessageSubTypeUid = SystemGuid.FacilityPortalMessageAttachmentSubType; 
            message.CreatedByUid = currentUserId;
            message.PersonUid = createFacilityPortalMessageDto.PatientId; 
            message.Header = "";
            message.CreatedDate = NeoDate.Today;
            message.CreatedDateTime = DateTime.Now;
            if (createFacilityPortalMessageDto.DueDate.HasValue)
            {
                message.DateToBeCompleted = createFacilityPortalMessageDto.DueDate.Value;
            }
            message.LastReadByUid = currentUserId;
            if (createFacilityPortalMessageDto.UrgencyId != Guid.Empty)
            {
                message.MessageUrgencyUid = createFacilityPortalMessageDto.UrgencyId;
            }

            // Each recipient id is looked up in ViewFindUserAndUserGroupAndFacilityPortalGroup.
            // Ids that are not found are skipped without error, so the message can end up with
            // fewer recipients than were requested.
            foreach (var toUserAndUserGroupId in createFacilityPortalMessageDto.ToUserAndUserGroupIds) 
            {
                var userGroup = (ViewFindUserAndUserGroupAndFacilityPortalGroup?)objectContext.GetObjectFromTable("ViewFindUserAndUserGroupAndFacilityPortalGroup", toUserAndUserGroupId);
                if (userGroup is not null)
                {
                    // The comparison ignores case, so "User" and "USER" both count as a person.
                    // Every other type is treated as a group. The MessageUser is linked through
                    // the Message navigation property rather than through the uid.
                    if (userGroup.UserGroupType.ToUpper() == "USER")
                    {
                        MessageUser messageUserPerson = objectContext.CreateObject<MessageUser>();
                        messageUserPerson.Message = message;
                        messageUserPerson.UserUid = toUserAndUserGroupId;
                        messageUserPerson.LastModifiedDate = System.DateTime.Now;
                    }
                    else
                    {
                        MessageUser messageUserPerson = objectContext.CreateObject<MessageUser>();
                        messageUserPerson.Message = message;
                        messageUserPerson.UserGroupUid = toUserAndUserGroupId;
                        messageUserPerson.LastModifiedDate = System.DateTime.Now;
                    }
                }
            }
            var messageAAData = objectContext.CreateObject<MessageAA>();

            messageAAData.MessageUid = message.MessageUid;
            messageAAData.RelAttachmentGroupUid = CreateRelAttachmentGroupResult.Result!.RelAttachmentGroupUid;
            // Stores the body as plain text in MessageAA.Notes. The same conversion is used for
            // the attachment group's Notes.
            messageAAData.Notes = StringConverts.ConvertHtmlToText(createFacilityPortalMessageDto.Body);
            messageAAData.LastModifiedByUid = currentUserId; 
          
            return message.MessageUid;
        } 

        /// <summary>
        /// Creates a RelAttachmentGroup and AttachmentGroup owned by the current user, with one
        /// Attachment per file, and returns the RelAttachmentGroup. Fails when the list is null or
        /// empty, or when any file is null or has no data, no MIME type or no extension.
        /// </summary>
        private CommandResult<RelAttachmentGroup> CreateRelAttachmentGroupFromAttachments(ObjectContext objectContext, Guid currentUserId, string notes, IEnumerable<AttachmentContentsDto> attachments)
        {
            if (attachments is null || !attachments.Any())
            {
                return CommandResult.Failure<RelAttachmentGroup>("There are no attachments");
            }

            //Create RelAttachmentGroup
            RelAttachmentGroup relAttachmentGroup = objectContext.CreateObject<RelAttachmentGroup>();
            relAttachmentGroup.PersonUid = currentUserId;
            relAttachmentGroup.LastModifiedDate = DateTime.UtcNow;
            relAttachmentGroup.LastModifiedByUid = currentUserId;
            relAttachmentGroup.AttachmentGroup = objectContext.CreateObject<AttachmentGroup>();
            // The group is named after the first file, up to its first dot. For example,
            // "scan.page1.pdf" gives the name "scan".
            relAttachmentGroup.AttachmentGroup.Name = attachments.First().FileName.Split('.').FirstOrDefault();
            relAttachmentGroup.AttachmentGroup.Notes = StringConverts.ConvertHtmlToText(notes);
            relAttachmentGroup.AttachmentGroup.LastModifiedDate = DateTime.UtcNow;
            relAttachmentGroup.AttachmentGroup.LastModifiedByUid = currentUserId;

            relAttachmentGroup.AttachmentGroup.AttachmentTypeUid = SystemGuid.AttachmentTypeAttachmentApproval;

            // DisplayOrder follows the order of the input, starting at 0. For example, three files
            // get 0, 1 and 2.
            int displayOrder = 0;
            foreach (var attachmentFile in attachments)
            {
                // Checked separately for each file inside the loop, so a bad file at any position
                // stops processing and returns a failure.
                if (attachmentFile == null || !attachmentFile.Data.Any() || attachmentFile.MimeType == null || attachmentFile.Extension == null)
                {
                    return CommandResult.Failure<RelAttachmentGroup>("Could not create attachment");
                }
                Attachment attachment = objectContext.CreateObject<Attachment>();
                attachment.AttachmentGroup = relAttachmentGroup.AttachmentGroup;
                attachment.DisplayOrder = displayOrder++;
                // The content type is set to the extension string, not the MIME type. MimeType is
                // only checked for null.
                attachment.AttachmentContentType = attachmentFile.Extension;
                attachment.AttachmentContentSize = attachmentFile.Data.Length;
                attachment.FileName = attachmentFile.FileName;
                attachment.FileExtension = attachmentFile.Extension;
                attachment.RawAttachment.AttachmentContent = attachmentFile.Data;
                attachment.LastModifiedDate = DateTime.UtcNow;
                attachment.LastModifiedByUid = currentUserId;
                // Image extensions also get a JPEG thumbnail generated from the raw bytes. Other
                // files have no thumbnail.
                if (_imageTypes.IsMatch(attachmentFile.Extension))
                {
                    attachment.ThumbnailAttachmentContent = MobileAccess.ImageToJpgBytes(MobileAccess.CreateThumbnail(attachmentFile.Data), true);
                    attachment.ThumbnailAttachmentContentType = ".jpeg";
                }
            }
            return relAttachmentGroup;
        }

        /// <summary>
        /// Applies an optional new urgency and due date to an existing facility portal message,
        /// then calls Complete for the current user. The checks run in this order: context and DTO,
        /// message exists, message type, urgency exists when one is given, and current user is a
        /// Person. Only after all of them pass is anything changed.
        /// </summary>
        public CommandResult<Guid> CompleteMessage(ObjectContext objectContext, Guid currentUserId, FacilityPortalReplyMessageDto completedFacilityPortalMessageDto)
        {
            if (objectContext is null || completedFacilityPortalMessageDto is null)
            {
                return CommandResult.Failure<Guid>((objectContext is null ? "ObjectContext " : "FacilityPortalReplyMessageDto ") + "has not been initialized.");
            }

            var messageFactory = new MessageFactory(objectContext);
            Message? message = messageFactory.FindFirst("MessageUid = {0}", completedFacilityPortalMessageDto.MessageId );

            if (message is null)
            {
                return CommandResult.Failure<Guid>("MessageUid is invalid.");
            }

            if (message.MessageTypeUid != SystemGuid.FacilityPortalMessageType)
            {
                return CommandResult.Failure<Guid>("MessageType is invalid.");
            }

            // The urgency is checked here, before any field is set, so an invalid urgency leaves
            // the message unchanged.
            if (completedFacilityPortalMessageDto.UrgencyId != Guid.Empty)
            {
                var listMessageUrgencyFactory = new ListMessageUrgencyFactory(objectContext);
                ListMessageUrgency? messageUrgency = listMessageUrgencyFactory.FindFirst("MessageUrgencyUid={0}", completedFacilityPortalMessageDto.UrgencyId);
                if (messageUrgency is null)
                {
                    return CommandResult.Failure<Guid>("Message urgency is invalid.");
                }
            }

            var personFactory = new PersonFactory(objectContext);
            Person? person = personFactory.FindFirst("PersonUid={0}", currentUserId);
            if (person is null)
            {
                return CommandResult.Failure<Guid>("CurrentUserId is not valid.");
            }

            // The message was already confirmed to have the facility portal type, and that type is
            // expected to load as Message_Facility_Portal.
            Message_Facility_Portal? facilityPortalMessage = message as Message_Facility_Portal;
            if (completedFacilityPortalMessageDto.UrgencyId != Guid.Empty)
            {
                facilityPortalMessage.MessageUrgencyUid = completedFacilityPortalMessageDto.UrgencyId;
            }
            if (completedFacilityPortalMessageDto.DueDate.HasValue)
            {
                facilityPortalMessage.DateToBeCompleted = completedFacilityPortalMessageDto.DueDate.Value;
            }

            // Returns a failure when Complete reports false. The urgency and due date set above
            // have already been applied to the object by then.
            if (!message.Complete(currentUserId))
            {
                return CommandResult.Failure<Guid>("Failed to complete Facility Portal message.");
            }

            return message.MessageUid;
        }

        /// <summary>
        /// Adds a reply as a new thread item on an existing facility portal message. The reply
        /// inherits its patient and subtype from the message, and its recipients and subject from
        /// the first thread item. Only the body, urgency and due date come from the reply DTO. No
        /// new MessageUser rows are written.
        /// </summary>
        public CommandResult<Guid> ReplyToMessage(ObjectContext objectContext, Guid currentUserId, FacilityPortalReplyMessageDto facilityPortalReplyMessageDto)
        {
            if (objectContext is null || facilityPortalReplyMessageDto is null)
            {
                return CommandResult.Failure<Guid>((objectContext is null ? "ObjectContext " : "FacilityPortalReplyMessageDto ")  + "has not been initialized.");
            }
            var messageFactory = new MessageFactory(objectContext);
            Message? message = messageFactory.FindFirst("MessageUid = {0}", facilityPortalReplyMessageDto.MessageId);

            if (message is null)
            {
                return CommandResult.Failure<Guid>("MessageUid is invalid.");
            }

            Message_Facility_Portal? facilityPortalMessage = message as Message_Facility_Portal;
            if (facilityPortalMessage.MessageTypeUid != SystemGuid.FacilityPortalMessageType)
            {
                return CommandResult.Failure<Guid>("MessageType is invalid.");
            }

            // Recipients come from the first thread item, which CreateMessage filled with the
            // original recipients plus the original sender. So a reply reaches the same audience,
            // including the person who started the thread.
            CreateFacilityPortalMessageDto createFacilityPortalMessageDto = new CreateFacilityPortalMessageDto
            {
                PatientId = message.PersonUid,
                MessageSubTypeId = message.MessageSubTypeUid,
                UrgencyId = facilityPortalReplyMessageDto.UrgencyId,
                DueDate = facilityPortalReplyMessageDto.DueDate,
                ToUserAndUserGroupIds = GetToPersonAndUserGroupIds(facilityPortalMessage),
                Subject = GetMessageSubject(facilityPortalMessage),
                Body = facilityPortalReplyMessageDto.Body
            };
            
            // The same validator as CreateMessage runs on the built DTO. A thread whose first item
            // has no subject fails here for non-attachment subtypes, and so does an empty reply
            // body.
            CommandResult validateInputResult = ValidateFacilityPortalMessageInput(objectContext, currentUserId, createFacilityPortalMessageDto, 
                out Person? currentUserPerson, out ListMessageSubType? messageSubType);
            if (!validateInputResult.IsSuccess)
            {
                return CommandResult.Failure<Guid>(validateInputResult.ValidationResult!.Errors[0].ErrorMessage);
            }

            if (createFacilityPortalMessageDto.UrgencyId != Guid.Empty)
            {
                facilityPortalMessage.MessageUrgencyUid = createFacilityPortalMessageDto.UrgencyId;
            }

            if (createFacilityPortalMessageDto.DueDate.HasValue)
            {
                facilityPortalMessage.DateToBeCompleted = createFacilityPortalMessageDto.DueDate.Value;
            }
 
            // The replier becomes the last reader of the message.
            facilityPortalMessage.LastReadByUid = currentUserId;

            CommandResult<int> updateMessageDataXmlResult = UpdateMessageDataXml(facilityPortalMessage, currentUserPerson, createFacilityPortalMessageDto);
            if (!updateMessageDataXmlResult.IsSuccess)
            {
                return CommandResult.Failure<Guid>(updateMessageDataXmlResult.ValidationResult!.Errors[0].ErrorMessage);
            }

            return message.MessageUid;

        }

        /// <summary>
        /// Marks the first msgThreadListLength thread items as read for the caller's side: the
        /// facility portal flag for facility portal users, the PRM flag for PRM or DralanoNow
        /// users, and both for a user with both token flags. msgThreadListLength must be between 1
        /// and the thread's item count.
        /// </summary>
        public CommandResult<Guid> SetMessageRead(ObjectContext objectContext, CurrentUser currentUser, Guid messageId, int? msgThreadListLength)
        {
            if (objectContext is null)
            {
                return CommandResult.Failure<Guid>("ObjectContext has not been initialized.");
            }

            var facilityPortalUser = IsFacilityPortalUser(currentUser);
            var prmUserOrDralanoNowUser = IsPrmUserOrDralanoNowUser(currentUser);

            var personFactory = new PersonFactory(objectContext);
            // Rejects a caller who has neither token type, or whose UserId has no Person row.
            if (!(facilityPortalUser || prmUserOrDralanoNowUser) || personFactory.FindFirst("PersonUid={0}", currentUser.UserId) is null)
            {
                return CommandResult.Failure<Guid>("CurrentUser is invalid.");
            }



            if (messageId == Guid.Empty)
            {
                return CommandResult.Failure<Guid>("MessageUid  is invalid.");
            }
            if (msgThreadListLength is null || msgThreadListLength <= 0)
            {
                return CommandResult.Failure<Guid>("msgThreadListLength  is invalid.");
            }


            var messageFactory = new MessageFactory(objectContext);
            Message? message = messageFactory.FindFirst("MessageUid = {0}", messageId);

            if (message is null)
            {
                return CommandResult.Failure<Guid>("MessageUid is invalid.");
            }

            if (message.MessageTypeUid != SystemGuid.FacilityPortalMessageType)
            {
                return CommandResult.Failure<Guid>("MessageType is invalid.");
            }

            Message_Facility_Portal? facilityPortalMessageDto = message as Message_Facility_Portal;

            int thisMessageThreadLength = facilityPortalMessageDto!.MessageDataXML.FacilityPortalMessageThread.Count; 

            // For example, a thread with 3 items accepts a length from 1 to 3, and 4 is rejected.
            if (msgThreadListLength > thisMessageThreadLength)
            {
                return CommandResult.Failure<Guid>("msgThreadListLength is invalid.");
            }

            bool shouldUpdateFacilityPortalMessageThread = false;
            foreach (FacilityPortalMessage fpMsgThreadItem in facilityPortalMessageDto.MessageDataXML.FacilityPortalMessageThread)
            {
                // Relies on each item's MessageThreadId matching its position in the list. With
                // length 2, items 0 and 1 are marked and item 2 is left as it is.
                if (fpMsgThreadItem.MessageThreadId >= msgThreadListLength)
                {
                    continue;
                }

                if (facilityPortalUser)
                {
                    fpMsgThreadItem.FacilityPortalMessageRead = true;
                    shouldUpdateFacilityPortalMessageThread = true;
                }

                if (prmUserOrDralanoNowUser)
                {
                    fpMsgThreadItem.PrmMessageRead = true;
                    shouldUpdateFacilityPortalMessageThread= true;
                }
            }

            // The items were changed in place, so the XML property is marked as changed
            // explicitly. It is not marked when no flag was set.
            if (shouldUpdateFacilityPortalMessageThread)
            {
                facilityPortalMessageDto.MessageDataXML.SetChanged(true);
            }

            facilityPortalMessageDto.LastModifiedByUid = currentUser.UserId;
            return message.MessageUid;
        }

        /// <summary>
        /// Appends a thread item to an existing message using that message's own context. It runs
        /// the same validation and the same UpdateMessageDataXml step as a reply. It does not
        /// change urgency, due date or last reader on the message, and it adds no MessageUser rows.
        /// </summary>
        public CommandResult<Guid> CreateMessageThread(Guid currentUserId, Message_Facility_Portal? facilityPortalMessage, 
            CreateFacilityPortalMessageDto createFacilityPortalMessageDto)
        {
            if (facilityPortalMessage is null)
            {
                return CommandResult.Failure<Guid>("Facility Portal Message does not exist.");
            }

            CommandResult validateInputResult = ValidateFacilityPortalMessageInput(facilityPortalMessage.Context, currentUserId, createFacilityPortalMessageDto,
                out Person? currentUserPerson, out ListMessageSubType? messageSubType);
            if (!validateInputResult.IsSuccess)
            {
                return CommandResult.Failure<Guid>(validateInputResult.ValidationResult!.Errors[0].ErrorMessage);
            }

            CommandResult<int> updateMessageDataXmlResult = UpdateMessageDataXml(facilityPortalMessage, currentUserPerson, createFacilityPortalMessageDto);
            if (!updateMessageDataXmlResult.IsSuccess)
            {
                return CommandResult.Failure<Guid>(updateMessageDataXmlResult.ValidationResult!.Errors[0].ErrorMessage);
            }

            return facilityPortalMessage.MessageUid;
        }

        /// <summary>
        /// Trims both parts and joins them with " : ". For example, " Referral " and "Lab results "
        /// give "Referral : Lab results".
        /// </summary>
        public string FormatMessageHeader(string messageSubTypeName, string messageSubject)
        {
            return $"{messageSubTypeName.Trim()} : {messageSubject.Trim()}";
        }
        
        /// <summary>
        /// Each check tests a single flag on TokenType. A null user always gives false, so callers
        /// can pass null safely into the combined checks.
        /// </summary>
        public bool IsFacilityPortalUser(CurrentUser curUser)
        {
            return curUser is not null && curUser.TokenType.HasFlag(TokenType.FacilityPortalUser);
        }

        public bool IsPrmUser(CurrentUser curUser)
        {
            return curUser is not null && curUser.TokenType.HasFlag(TokenType.PrmUser);
        }
        public bool IsDralanoNowUser(CurrentUser curUser)
        {

            return curUser is not null && curUser.TokenType.HasFlag(TokenType.DralanoNowUser);
        }

        public bool IsPrmUserOrDralanoNowUser(CurrentUser curUser)
        {
            return IsPrmUser(curUser) || IsDralanoNowUser(curUser);
        }

        /// <summary>
        /// Shared input check for creating, replying and adding thread items. On success it also
        /// returns the current user's Person and the subtype through out parameters. Both outs are
        /// cleared first, so they have defined values on every early return. The checks stop at the
        /// first failure.
        /// </summary>
        private CommandResult ValidateFacilityPortalMessageInput(ObjectContext objectContext, Guid currentUserId, 
            CreateFacilityPortalMessageDto? createFacilityPortalMessageDto, out Person? currentUserPerson, out ListMessageSubType? messageSubType)
        {
            currentUserPerson = null;
            messageSubType = null;
            if (objectContext is null)
            {
                return CommandResult.Failure("ObjectContext has not been initialized.");
            }

            var personFactory = new PersonFactory(objectContext);
            currentUserPerson = personFactory.FindFirst("PersonUid={0}", currentUserId);
            if (currentUserPerson is null)
            {
                return CommandResult.Failure("CurrentUserId is not valid.");
            }

            if (createFacilityPortalMessageDto is null)
            {
                return CommandResult.Failure("CreateFacilityPortalMessageDto has not been initialized.");
            }

            var listMessageSubTypeFactory = new ListMessageSubTypeFactory(objectContext);
            messageSubType = listMessageSubTypeFactory.FindFirst("MessageSubTypeUid={0}", createFacilityPortalMessageDto.MessageSubTypeId);
            if (messageSubType is null)
            {
                return CommandResult.Failure("MessageSubType is not valid.");
            }
            // The subtype must belong either to the facility portal message type or to the AA
            // message type. A subtype of any other type is rejected.
            if( messageSubType.MessageTypeUid != SystemGuid.FacilityPortalMessageType && messageSubType.MessageTypeUid != SystemGuid.AAMessageType )
            {
                return CommandResult.Failure("MessageType is not valid.");
            } 
            if (createFacilityPortalMessageDto.UrgencyId != Guid.Empty)
            {
                var listMessageUrgencyFactory = new ListMessageUrgencyFactory(objectContext);
                ListMessageUrgency? messageUrgency = listMessageUrgencyFactory.FindFirst("MessageUrgencyUid={0}", createFacilityPortalMessageDto.UrgencyId);
                if (messageUrgency is null)
                {
                    return CommandResult.Failure("Message urgency is not valid.");
                }
            }

            // An empty PatientId is allowed and skips the patient check. Only a non-empty id has
            // to resolve to a Patient.
            if (createFacilityPortalMessageDto.PatientId != Guid.Empty)
            {
                var patientFactory = new PatientFactory(objectContext);
                Patient? patient = patientFactory.FindFirst("PersonUid={0}", createFacilityPortalMessageDto.PatientId);
                if (patient is null)
                {
                    return CommandResult.Failure("Message patient is not valid.");
                }
            }

            // NOTE: Validation cannot check to see if user and group ids are valid,
            // because it doesn't know which ones are for Facility Portal until it reads the database.
            if (createFacilityPortalMessageDto.ToUserAndUserGroupIds is null || !createFacilityPortalMessageDto.ToUserAndUserGroupIds.Any())
            {
                return CommandResult.Failure("ToUserAndUserGroupIds has not been initialized.");
            }

            // The subject is optional only for the attachment subtype, which has no header
            // subject. The body is required for every subtype.
            if (createFacilityPortalMessageDto.Subject.Trim() == string.Empty && createFacilityPortalMessageDto.MessageSubTypeId != SystemGuid.FacilityPortalMessageAttachmentSubType )
            {
                return CommandResult.Failure("Message subject is empty.");
            }

            if (createFacilityPortalMessageDto.Body.Trim() == string.Empty)
            {
                return CommandResult.Failure("Message body is empty.");
            }

            return CommandResult.Success();
        }

        /// <summary>
        /// Returns the subject of the first thread item, or an empty string when the message is
        /// null or the thread is empty. Replies reuse this first subject rather than any later one.
        /// </summary>
        public string GetMessageSubject(Message_Facility_Portal facilityPortalMessage)
        {
            string messageSubject = string.Empty;
            if (facilityPortalMessage is not null)
            {
                // GetNextMessageThreadId returns the item count, so a positive value means the
                // thread has at least one item at index 0.
                int nextMessageThreadId = GetNextMessageThreadId(facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread);

                if (0 < nextMessageThreadId) 
                {
                    var fpMessage = facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[0];
                    messageSubject = fpMessage.MessageSubject;
                }
            }
            return messageSubject;
        }

        /// <summary>
        /// Lists the first thread item's recipient ids, persons first and then groups.
        /// ReplyToMessage uses this list so that replies go to the original audience. The result is
        /// empty for a null message or an empty thread.
        /// </summary>
        public IEnumerable<Guid> GetToPersonAndUserGroupIds(Message_Facility_Portal facilityPortalMessage)
        {
            var toIds = new List<Guid>();
            if (facilityPortalMessage is not null)
            {
                int nextMessageThreadId = GetNextMessageThreadId( facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread);

                if (0 < nextMessageThreadId) 
                {
                    var fpMessage = facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[0];
                    foreach (var thePerson in fpMessage.ToPersons)
                    {
                        toIds.Add(thePerson.Uid);
                    }
                    foreach (var thePersonUserGroup in fpMessage.ToUserGroups)
                    {
                        toIds.Add(thePersonUserGroup.Uid);
                    }
                }
            }
            return toIds;
        }

        /// <summary>
        /// Builds per-subtype, per-urgency counts of incomplete facility portal messages for the
        /// current user. Returns the mapper's default result when there is no repository, no
        /// message type id, no matching subtypes, or no urgencies. The stored procedure always
        /// receives the facility portal message type. messageTypeId only filters which subtypes
        /// appear in the mapped output.
        /// </summary>
        public IEnumerable<FpMessagesCountsResultDto> GetMessageCounts(ObjectContext objectContext, Guid currentUserId,
            IListRepository _listRepository, Guid? messageTypeId = default(Guid?), int urgencyLimit = -1)
        {
            if (_listRepository is null || !messageTypeId.HasValue)
            {
                return FpMessagesCountsResultMapper.Map();
            }
            

            //return DTO from lookup by message types
            var filteredMessageTypes = _listRepository.GetMessageSubTypes(messageTypeId).ToList();
            if ( !filteredMessageTypes.Any())
            {
                return FpMessagesCountsResultMapper.Map();
            }

            // The true argument and urgencyLimit are passed straight to the repository to choose
            // which urgencies take part. The default of -1 is forwarded unchanged.
            var filteredMessageUrgencies = _listRepository.GetMessageUrgencies(true, urgencyLimit: urgencyLimit).ToList();
            if (!filteredMessageUrgencies.Any())
            {
                // Without this, we'd just have empty counts everywhere
                return FpMessagesCountsResultMapper.Map();
            }

            var theMessageSubTypeUrgencyCounts = new List<MessageSubTypeUrgencyCount>();
            var messageSubTypeUrgencyCountFactory = new MessageSubTypeUrgencyCountFactory(objectContext);
            // Stored-procedure parameters are written as alternating name/value pairs. @Completed
            // 0 limits the counts to messages that are not completed.
            object[] @params = new object[]
            {
                    "@MessageTypeUid", SystemGuid.FacilityPortalMessageType,
                    "@UserUid", currentUserId,
                    "@Completed", 0
            };
            var mSubTypeUrgencyCountEntityObjects = messageSubTypeUrgencyCountFactory.FetchEntityList("GetMessageSubTypeUrgencyCounts", @params);

            foreach (var mSubTypeUrgencyCountEntityObject in mSubTypeUrgencyCountEntityObjects)
            {
                var mSubTypeUrgencyCountObject = mSubTypeUrgencyCountEntityObject;
                if (mSubTypeUrgencyCountObject is not null)
                {
                    theMessageSubTypeUrgencyCounts.Add(mSubTypeUrgencyCountObject);
                }
            }

            return FpMessagesCountsResultMapper.Map(theMessageSubTypeUrgencyCounts, filteredMessageTypes, filteredMessageUrgencies);
        }

        /// <summary>
        /// Returns up to 100 received facility portal messages for the current user, filtered by
        /// completion state and by the selected subtypes. Returns null, not an empty list, when any
        /// input is null. Each row is mapped through CreateFpMessagesReceivedDto, which loads the
        /// full message to count unread items.
        /// </summary>
        public IEnumerable<FpMessagesReceivedDto> GetReceivedMessages(ObjectContext objectContext, CurrentUser currentUser, FpReceivedMessageParamsDto rcvMsgParamsDto)
        {
            if (objectContext is null || rcvMsgParamsDto is null || currentUser is null)
            {
                return null;
            }
            // With no subtypes selected, null is sent instead of a comma-separated list of ids.
            // The filtering that follows is handled inside the stored procedure.
            string theIds = rcvMsgParamsDto.SelectedMessageSubTypeIds.Any() ? string.Join(",", rcvMsgParamsDto.SelectedMessageSubTypeIds.ToArray()) : null;

            var receivedMessageFactory = new ReceivedMessageFactory(objectContext);
            object[] @params = new object[]
            {
                    "@MaxRows", 100,
                    "@Completed", rcvMsgParamsDto.Completed ? 1 : 0,
                    "@MessageTypeUid", SystemGuid.FacilityPortalMessageType,
                    "@MessageSubtypeUids", theIds,
                    "@UserUid", currentUser.UserId,
            };
            var rcvMsgEntityObjects = receivedMessageFactory.FetchEntityList("GetReceivedMessages", @params);

            return rcvMsgEntityObjects.Select(e => CreateFpMessagesReceivedDto(objectContext, e, currentUser)).ToList();
        }

        /// <summary>
        /// Totals read or unread thread items, not messages, across the caller's received facility
        /// portal messages, capped at 100 messages. The caller must hold a facility portal, PRM or
        /// DralanoNow token and must exist as a Person.
        /// </summary>
        public CommandResult<int> GetReadOrUnreadMessageCount(ObjectContext objectContext, CurrentUser currentUser, bool read)
        {
            if (objectContext is null)
            {
                return CommandResult.Failure<int>("ObjectContext has not been initialized.");
            }

            var facilityPortalUser = IsFacilityPortalUser(currentUser);
            var prmUserOrDralanoNowUser = IsPrmUserOrDralanoNowUser(currentUser);
            var personFactory = new PersonFactory(objectContext);
            if (!(facilityPortalUser || prmUserOrDralanoNowUser) || personFactory.FindFirst("PersonUid={0}", currentUser.UserId) is null)
            {
                return CommandResult.Failure<int>("CurrentUser is invalid.");
            }
            List<Message>? messages = objectContext.GetObjects("GetAllReceivedMessages",
                "@MaxRows", 100,
                "@MessageTypeUid", SystemGuid.FacilityPortalMessageType,
                "@UserUid", currentUser.UserId).Cast<Message>().ToList();
            return GetTotalMessageCount(messages, read, currentUser);
        }

        /// <summary>
        /// Adds up the per-message counts. For example, two messages with 3 and 1 unread items give
        /// 4. A message that does not cast to Message_Facility_Portal becomes null here, and the
        /// helpers count that as 0.
        /// </summary>
        private int GetTotalMessageCount(List<Message> fpMessages, bool read, CurrentUser currentUser)
        {
            int total = 0;
            foreach (var message in fpMessages)
            {
                Message_Facility_Portal? facPortalMessage = message as Message_Facility_Portal;
                if (read)
                {
                    total += GetReadMessageCountFromThread(facPortalMessage, currentUser);
                }
                else
                {
                    total += GetUnreadMessageCountFromThreadForUser(facPortalMessage, currentUser);
                }
            }
            return total;
        }

        /// <summary>
        /// Returns the thread of one message, newest item first, with every item mapped for the
        /// current user. An unknown id, or one that is not a facility portal message, gives an
        /// empty list as a successful result.
        /// </summary>
        public CommandResult<IEnumerable<FpThreadMessageDto>> GetMessageThread(ObjectContext objectContext, CurrentUser currentUser, Guid messageUid)
        {
            var messageThread = new List<FpThreadMessageDto>();

            Message_Facility_Portal? message = new MessageFactory(objectContext).FindObject(messageUid) as Message_Facility_Portal;
            if (message is null)
            {
                return messageThread;
            }
            var messageDataXml = message.MessageDataXML.FacilityPortalMessageThread.ToList();

            // The attachment names come from the whole message and are computed once. Every thread
            // item gets the same string.
            string attachmentNames = FormatAttachmentGroups(message);

            // Sorting by MessageThreadId in descending order puts the most recent reply first. For
            // example, ids 0, 1 and 2 come out as 2, 1, 0.
            messageDataXml.OrderByDescending(fpMessage => fpMessage.MessageThreadId)
                .ToList()
                .ForEach(fpMessage => messageThread.Add(MapToFpThreadMessageDto(message, currentUser, fpMessage, attachmentNames)));
            return messageThread;
        }

        /// <summary>
        /// Copies a thread item into the view DTO. Patient and subtype come from the message,
        /// everything else from the item. IsRead uses the flag for the caller's side, and it is
        /// true if either matching side's flag is set.
        /// </summary>
        private FpThreadMessageDto MapToFpThreadMessageDto(Message_Facility_Portal message, CurrentUser currentUser, FacilityPortalMessage messageData, string attachmentNames)
        {
            bool isRead = (IsFacilityPortalUser(currentUser) && messageData.FacilityPortalMessageRead) || (IsPrmUserOrDralanoNowUser(currentUser) && messageData.PrmMessageRead);
            FpThreadMessageDto fpThreadMessageDto = new FpThreadMessageDto
            {
                MessageThreadId = messageData.MessageThreadId,
                ServiceSite = messageData.ServiceSiteName,
                Program = FormatPatientProgramNames(messageData),
                Patient = message.Person?.FullName,
                Assigned = FormToPersonsAndUserGroups(messageData),
                From = FormatFromPersons(messageData),
                PracticeProvider = messageData.PracticeProvider,
                Subtype = message.MessageSubType?.Name,
                Urgency = messageData.UrgencyName,
                UrgencyHtmlColor = messageData.UrgencyHtmlColor,
                Subject = messageData.MessageSubject,
                Body = messageData.MessageBody,
                SendDateTime = messageData.SentDateTime,
                Attachment = attachmentNames,
                IsRead = isRead,
            };
            return fpThreadMessageDto;
        }

        /// <summary>
        /// Joins the recipient persons and groups into one line, adding a comma only when both
        /// parts are non-empty. For example, persons "B, A" and group "G" give "B, A, G". Groups
        /// alone give just "G".
        /// </summary>
        private string FormToPersonsAndUserGroups(FacilityPortalMessage message)
        {
            var toPersons = FormToPersons(message);

            var toUserGroups = FormatToUserGroup(message);

            var toPersonsAndUserGroups = toPersons;
            if (!string.IsNullOrEmpty(toPersonsAndUserGroups) && !string.IsNullOrEmpty(toUserGroups)) 
            { 
                toPersonsAndUserGroups += ", ";
            }
            toPersonsAndUserGroups += toUserGroups;
            return toPersonsAndUserGroups;
        }

        private string FormatToUserGroup(FacilityPortalMessage message)
        {
            var toUserGroups = message.ToUserGroups.Select(x => x.Name);
            return string.Join(", ", toUserGroups);
        }
        private string FormToPersons(FacilityPortalMessage message)
        {
            // Each person is written as "Last, First", and the persons are joined by ", ".
            var toPersons = message.ToPersons.Select(x => x.LastName + ", " + x.FirstName);
            return string.Join(", ", toPersons);
        }
        /// <summary>
        /// Each sender is written as "Last, First", and senders are separated by "; ", which keeps
        /// them apart from the comma inside each name.
        /// </summary>
        private string FormatFromPersons(FacilityPortalMessage message)
        {
            var fromPersons = message.FromPersons.Select(x => {
                List<string> names = new List<string>
                {
                    x.LastName,
                    x.FirstName
                };
                return string.Join(", ", names);
            });
            return string.Join("; ", fromPersons);
        }

        private string FormatPatientProgramNames(FacilityPortalMessage message)
        {
            return string.Join(", ", message.PatientProgramNames);
        }

        private string FormatAttachmentGroups(Message_Facility_Portal message)
        {
            var attachmentNames = message.RelAttachmentGroupMessage.Select(x => x.AttachmentGroup.Name);
            return string.Join(", ", attachmentNames);
        }

        /// <summary>
        /// Appends a new thread item and fills it in: recipients, sender, cleared read flags,
        /// urgency name and color, practice provider, service-site and program names, subject and
        /// body. It returns the new item's index. The index is also its MessageThreadId, and
        /// callers use it to reach the item again.
        /// </summary>
        private CommandResult<int> UpdateMessageDataXml(Message_Facility_Portal facilityPortalMessage, Person currentUserPerson, 
            CreateFacilityPortalMessageDto createFacilityPortalMessageDto)
        {

            // The new item's index equals the item count before it is added, so a new message gets
            // 0 and the first reply gets 1.
            int messageThreadId = CreateFacilityPortalMessageThread(facilityPortalMessage);

            AddToPersonAndUserGroupIds(facilityPortalMessage.Context, facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[messageThreadId],
                    createFacilityPortalMessageDto.ToUserAndUserGroupIds.ToList());

            // Every requested id must resolve in the recipient view. For example, 3 ids where one
            // is unknown give 2 entries, and the step fails. A repeated id is added once per
            // occurrence, so it still matches the count.
            if (createFacilityPortalMessageDto.ToUserAndUserGroupIds.Count() !=
                    facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[messageThreadId].ToPersons.Count + 
                    facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[messageThreadId].ToUserGroups.Count)
            {
                return CommandResult.Failure<int>("To user and user group ids are invalid.");
            }

            FacilityPortalMessagePerson fpMessagePersonFrom = new FacilityPortalMessagePerson();
            fpMessagePersonFrom.Uid = currentUserPerson.PersonUid;
            fpMessagePersonFrom.FirstName = currentUserPerson.FirstName;
            fpMessagePersonFrom.LastName = currentUserPerson.LastName;

            // The sender is recorded in FromPersons. GetUnreadMessageCountFromThreadForUser uses
            // this to leave a user's own items out of their unread count.
            facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[messageThreadId].FromPersons.Add(fpMessagePersonFrom);

            // A new item starts unread on both sides. The sender's own unread count stays
            // unaffected through the FromPersons check mentioned above.
            facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[messageThreadId].PrmMessageRead = false;
            facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[messageThreadId].FacilityPortalMessageRead = false;
            // The urgency name and color are copied into the item, so each thread item keeps the
            // urgency it was sent with.
            if (createFacilityPortalMessageDto.UrgencyId != Guid.Empty)
            {
                ListMessageUrgencyFactory listMessageUrgencyFactory = new ListMessageUrgencyFactory(facilityPortalMessage.Context);
                var messageUrgencies = listMessageUrgencyFactory.Find("MessageUrgencyUid={0}", createFacilityPortalMessageDto.UrgencyId);
                if (messageUrgencies.Any())
                {
                    var messageUrgency = messageUrgencies[0];
                    facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[messageThreadId].UrgencyName = messageUrgency.Name;
                    facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[messageThreadId].UrgencyHtmlColor = messageUrgency.HTMLColor;
                }
            }
            if (facilityPortalMessage.Person is not null)
            {
                if (facilityPortalMessage.Person.PatientPerson is not null)
                {
                    // The provider's name is copied only when the patient has a non-empty
                    // ProviderUid.
                    if (facilityPortalMessage.Person.PatientPerson.ProviderUid != Guid.Empty)
                    {
                        // MessageThread Practice Provider
                        facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[messageThreadId].PracticeProvider = facilityPortalMessage.Person.PatientPerson.Provider.Person.InternalName;
                    }
                }
            }

            // The group types are compared exactly, with case. A "Facility" group sets the
            // service-site name, and if there are several, the last one wins. Each "Patient
            // Program" group adds its name, so the same program name can appear more than once.
            List<Guid> userGroupIds = GetPatientProgramsAndServiceSites(facilityPortalMessage);
            ViewFindUserAndUserGroupAndFacilityPortalGroup? userGroup = null;
            foreach (var userGroupId in userGroupIds)
            {
                userGroup = (ViewFindUserAndUserGroupAndFacilityPortalGroup?)facilityPortalMessage.Context.GetObjectFromTable("ViewFindUserAndUserGroupAndFacilityPortalGroup", userGroupId);
                if (userGroup is not null)
                {
                    if (userGroup.UserGroupType == "Facility")
                    {
                        facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[messageThreadId].ServiceSiteName = userGroup.Name;
                    }
                    else if (userGroup.UserGroupType == "Patient Program")
                    {
                        facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[messageThreadId].PatientProgramNames.Add(userGroup.Name);
                    }
                }
            }

            AddMessageSubject(facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[messageThreadId], createFacilityPortalMessageDto.Subject.Trim());
            AddMessageBody(facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[messageThreadId], createFacilityPortalMessageDto.Body.Trim());
            return messageThreadId;
        }
        /// <summary>
        /// Adds an empty thread item at the end of the list and gives it an id equal to its index,
        /// with the send time in UTC. Keeping the id equal to the index is what lets other code
        /// index the list by MessageThreadId and compare ids with lengths.
        /// </summary>
        private int CreateFacilityPortalMessageThread(Message_Facility_Portal facilityPortalMessage) 
        { 
            int nextMessageThreadId = GetNextMessageThreadId(facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread);

            // create the new message thread item
            facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread.Add(new FacilityPortalMessage());
            facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[nextMessageThreadId].MessageThreadId = nextMessageThreadId;
            facilityPortalMessage.MessageDataXML.FacilityPortalMessageThread[nextMessageThreadId].SentDateTime = System.DateTime.UtcNow;
            return nextMessageThreadId;
        }

        /// <summary>
        /// The next id is simply the current item count. This stays correct only while items are
        /// appended and never removed.
        /// </summary>
        private int GetNextMessageThreadId(List<FacilityPortalMessage> messageThread)
        {
            // if only one item exists, add item with Id of 1
            return messageThread.Count;
        }

        /// <summary>
        /// Resolves each id through ViewFindUserUserGroupFacilityPortalPersonWeb. A "USER" type,
        /// ignoring case, becomes a recipient person with the view's names, and any other type
        /// becomes a recipient group. Ids that are not found are skipped, which the count check in
        /// UpdateMessageDataXml then catches.
        /// </summary>
        private void AddToPersonAndUserGroupIds(ObjectContext oc, FacilityPortalMessage facilityPortalMessage, List<Guid> personAndUserGroupIds)
        {
            ViewFindUserUserGroupFacilityPortalPersonWeb? userGroup = null;
            foreach (var personAndUserGroupId in personAndUserGroupIds)
            {
                //Get UserGroup using toUserAndUserGroupId
                userGroup = (ViewFindUserUserGroupFacilityPortalPersonWeb?)oc.GetObjectFromTable("ViewFindUserUserGroupFacilityPortalPersonWeb", personAndUserGroupId);
                if (userGroup is not null)
                {
                    //item is a person
                    if (userGroup.UserGroupType.ToUpper() == "USER")
                    {
                        FacilityPortalMessagePerson fpMessagePersonTo = new FacilityPortalMessagePerson();
                        fpMessagePersonTo.Uid = personAndUserGroupId;
                        fpMessagePersonTo.FirstName = userGroup.FirstName;
                        fpMessagePersonTo.LastName = userGroup.LastName;
                        facilityPortalMessage.ToPersons.Add(fpMessagePersonTo);
                    }
                    //Item is a user group
                    else
                    {
                        FacilityPortalMessageUserGroup fpMessageUserGroupTo = new FacilityPortalMessageUserGroup();
                        fpMessageUserGroupTo.Uid = personAndUserGroupId;
                        fpMessageUserGroupTo.Name = userGroup.Name;
                        facilityPortalMessage.ToUserGroups.Add(fpMessageUserGroupTo);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a Person to the item's ToPersons. CreateMessage uses it to list the sender as a
        /// recipient.
        /// </summary>
        private void AddToPersons(FacilityPortalMessage facilityPortalMessage, Person recipient)
        {
            FacilityPortalMessagePerson fpMessagePersonTo = new FacilityPortalMessagePerson();
            fpMessagePersonTo.Uid = recipient.PersonUid;
            fpMessagePersonTo.FirstName = recipient.FirstName;
            fpMessagePersonTo.LastName = recipient.LastName;
            facilityPortalMessage.ToPersons.Add(fpMessagePersonTo);
        }


        private void AddMessageSubject(FacilityPortalMessage facilityPortalMessage, string messageSubject)
        {
            facilityPortalMessage.MessageSubject = messageSubject;
        }

        private void AddMessageBody(FacilityPortalMessage facilityPortalMessage, string messageBody)
        {
            facilityPortalMessage.MessageBody = messageBody;
        }


        /// <summary>
        /// Maps one stored-procedure row to the list DTO. Only the unread count needs the full
        /// message, which is loaded by MessageId. IsCompleted is true whenever DateCompleted has a
        /// value, and the urgency color is converted from its integer form to an RGBA string.
        /// </summary>
        public FpMessagesReceivedDto CreateFpMessagesReceivedDto(ObjectContext objectContext, ReceivedMessage rcvMsgDto, CurrentUser currentUser)
        {
            var neoMessage = GetNeoMessageFacilityPortal(objectContext, rcvMsgDto.MessageId);

            var fpMessagesReceivedDto = new FpMessagesReceivedDto
            {
                CreatedDate = rcvMsgDto.CreatedDateTime,
                DateCompleted = rcvMsgDto.DateCompleted,
                Header = rcvMsgDto.MessageHeader,
                IsCompleted = rcvMsgDto.DateCompleted.HasValue,
                IsDanger = rcvMsgDto.MessageUrgencyTypeID == 1,
                MessageId = rcvMsgDto.MessageId,
                MessageSubTypeId = rcvMsgDto.MessageSubTypeId,
                MessageTypeId = rcvMsgDto.MessageTypeId,
                PatientFirstName = rcvMsgDto.PatientFirstName,
                PatientId = rcvMsgDto.PatientId,
                PatientLastName = rcvMsgDto.PatientLastName,
                UnreadMessageCount = GetUnreadMessageCountFromThreadForUser(neoMessage, currentUser),
                Urgency = new UrgencyDto
                {
                    Color = CustomColorConverter.ConvertFromIntegerToRGBAString(rcvMsgDto.MessageUrgencyColorID),
                    Id = rcvMsgDto.MessageUrgencyUid,
                    IsDefault = rcvMsgDto.MessageUrgencyIsDefault,
                    Name = rcvMsgDto.MessageUrgencyName,
                }
            };
            return fpMessagesReceivedDto;
        }

        /// <summary>
        /// Counts thread items already read on the caller's side: facility portal users use the
        /// facility portal flag, and everyone else uses the PRM flag. A null message counts as 0.
        /// Items the caller sent are included in this count.
        /// </summary>
        public int GetReadMessageCountFromThread(Message_Facility_Portal message,CurrentUser currentUser)
        {
            var facilityPortalUser = IsFacilityPortalUser(currentUser);
            if (facilityPortalUser) 
            {
                return message?.MessageDataXML.FacilityPortalMessageThread.Count(item => item.FacilityPortalMessageRead == true) ?? 0;
            }
            else
            { 
                return message?.MessageDataXML.FacilityPortalMessageThread.Count(item => item.PrmMessageRead == true) ?? 0;
            }
        }

        /// <summary>
        /// Counts unread thread items on the caller's side, leaving out items where the caller is
        /// among the senders. For example, a thread of 3 unread items with one sent by the caller
        /// gives 2. Users without the facility portal flag are checked against the PRM flag, and a
        /// null message gives 0.
        /// </summary>
        public int GetUnreadMessageCountFromThreadForUser(Message_Facility_Portal message, CurrentUser currentUser)
        {
            var facilityPortalUser = IsFacilityPortalUser(currentUser); 
            int nUnreadCount = 0;
            var fpMessageThread = message?.MessageDataXML.FacilityPortalMessageThread.ToList() ?? new List<FacilityPortalMessage>();
            foreach (var fpMessage in fpMessageThread)
            {
                if (facilityPortalUser && fpMessage.FacilityPortalMessageRead == false)
                {
                    if (fpMessage.FromPersons.Find(item => item.Uid == currentUser.UserId) is null)
                    {
                        nUnreadCount++;
                    }
                }
                else if (!facilityPortalUser && fpMessage.PrmMessageRead == false)
                {
                    if (fpMessage.FromPersons.Find(item => item.Uid == currentUser.UserId) is null)
                    {
                        nUnreadCount++;
                    }
                }
            }
            return nUnreadCount;
        }
        
        /// <summary>
        /// Returns null when the message does not exist or is not a facility portal message.
        /// Callers pass that null on to count helpers that treat it as 0.
        /// </summary>
        private Message_Facility_Portal GetNeoMessageFacilityPortal(ObjectContext objectContext, Guid messageUid)
        {
            var messageFactory = new MessageFactory(objectContext);
            Message_Facility_Portal? fpMessage = messageFactory.FindObject(messageUid) as Message_Facility_Portal;
            return fpMessage;
        }
    }
}
