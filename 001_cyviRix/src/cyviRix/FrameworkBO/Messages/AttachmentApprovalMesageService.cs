/*
 * Applies a user's edits to an attachment-approval message and records the approval or rejection
 * decision in one unit of work on the supplied ObjectContext. UpdateMessageAA is the entry point:
 * it loads the message, delegates care-management minutes, assigned users and deleted log entries
 * to private helpers, updates attachment names and types, relinks orders, referrals and provider
 * relationships through the injected linking service, and then applies an approve or reject
 * decision once. Every helper only changes objects in the shared context, and nothing is persisted
 * until the single SaveChangesWithAudit call at the end. Any exception is logged and reported as a
 * generic failure, so a partial edit is never saved by this service.
 */
using AppService.Core.Models.Messages;
using AppService.Core.Models.Messages.Commands;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.FrameworkBO.Util.DocumentLinking;
using cyviRix.FrameworkBO.Util.Voice;
using cyviRix.Prm.BusinessObject;
using Leadtools;
using log4net;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;

namespace cyviRix.FrameworkBO.Messages
{
    public class AttachmentApprovalMesageService : IAttachmentApprovalMesageService
    {
        /// <summary>
        /// Used only after the patient-match check passes, to unlink items dropped from the command
        /// and then link the newly listed ones.
        /// </summary>
        private readonly IMessageLinkingService _messageLinkingService;
        private readonly ILog logger;

        public AttachmentApprovalMesageService(IMessageLinkingService messageLinkingService)
        {
            _messageLinkingService = messageLinkingService;
            // The logger is taken from the shared framework logger rather than injected, and it is
            // used only by the catch block of UpdateMessageAA.
            logger = Framework.Util.Logging.MyLogger;
        }

        /// <summary>
        /// Returns a failure result carrying a text message for a missing message, a missing
        /// assigned user, a missing care-management log or a failed move of a rejected attachment.
        /// On success it returns an AttachmentApprovalMessageDto with no members set. A failure
        /// returned before the end of the try block skips SaveChangesWithAudit, so edits already
        /// applied to the context are not saved by this call.
        /// </summary>
        public CommandResult<AttachmentApprovalMessageDto> UpdateMessageAA(ObjectContext objectContext, UpdateAAMessageCommandDto commandDto, CurrentUserDto user)
        {
            // Collects the text of the management note. It stays empty unless a first-time
            // approval or rejection is recorded, and in that case a note is created.
            var managementLogEntry = string.Empty;
            Message message;

            try
            {
                message = new MessageFactory(objectContext).FindUnique("MessageUid={0}", commandDto.Id);
                if (message == null)
                {
                    return CommandResult.Failure<AttachmentApprovalMessageDto>("Message Does not exist");
                }

                //APCM Minutes
                if (commandDto.CCMDto != null)
                {
                    UpdateGuide(objectContext, commandDto);       
                }

                // CCM Minutes
                if (commandDto.CCMDto?.LoggedMinutes != null)
                {
                    UpdateCCMCase(objectContext, commandDto);
                }

                // When no urgency matches the given id, the urgency is cleared to Guid.Empty
                // instead of keeping its old value. The sub-type lookup below follows the same
                // rule.
                var messageUrgencyObj = new ListMessageUrgencyFactory(objectContext).FindUnique("MessageUrgencyUid", commandDto.UrgencyId);
                message.MessageUrgencyUid = messageUrgencyObj != null ? messageUrgencyObj.MessageUrgencyUid : Guid.Empty;
                var messageSubTypeObj =  new ListMessageSubTypeFactory(objectContext).FindUnique("MessageSubTypeUid = {0}", commandDto.MessageSubTypeId);
                if (messageSubTypeObj == null)
                {
                    message.MessageSubTypeUid = Guid.Empty;
                }
                else
                {
                    message.MessageSubTypeUid = messageSubTypeObj.MessageSubTypeUid;
                }

                message.AutoComplete = commandDto.AutoComplete;
                // A missing due date is stored as DateTime.MinValue, so a null DueDate clears any
                // earlier due date.
                message.DateToBeCompleted = commandDto.DueDate ?? DateTime.MinValue;

                // Helpers return null on success and an error string on failure, and their changes
                // stay in the context until the final save.
                var errorMessage = updateAssignedUser(objectContext, commandDto);
                if (errorMessage != null)
                {
                    return CommandResult.Failure<AttachmentApprovalMessageDto>(errorMessage);

                }

                errorMessage = updateMinutesLogForDeleted(objectContext, commandDto);
                if (errorMessage != null)
                {
                    return CommandResult.Failure<AttachmentApprovalMessageDto>(errorMessage);
                }

                // Strikeout takes precedence over Reason. For a reason "duplicate" the header
                // reads "Strikeout Reason: duplicate", then "By: " followed by the user's login,
                // then "On: " followed by the current time in the full long date/time pattern, one
                // item per line.
                if (commandDto.Strikeout)
                {
                    message.StrikeOut = true;
                    StringBuilder sbHeader = new StringBuilder();
                    sbHeader.Append("Strikeout Reason: " + commandDto.StrikeoutReason + "\n");
                    sbHeader.Append("By: " + user.Login + "\n");
                    sbHeader.Append("On: " + DateTime.Now.ToString("F"));
                    message.Header = sbHeader.ToString();
                }

                else if (commandDto.Reason != null)
                {
                    // Bare line feeds are turned into CRLF pairs, so "a\nb" is stored as "a\r\nb".
                    // Notes below are treated the same way.
                    message.Header = commandDto.Reason.Replace("\n", "\r\n");
                }


                // Completing the message stamps the current time and uses the approving provider
                // as the completer. Other statuses leave both fields unchanged.
                if (commandDto.Status == MessageStatus.Complete)
                {
                    message.DateCompleted = DateTime.Now;
                    message.CompletedByUid = commandDto.ApproveProviderUid;
                }


                // The approval record is looked up by message id. When it is absent, every
                // attachment, linking and approval step below is skipped, and only the
                // message-level edits are saved.
                var messageAA = new MessageAAFactory(objectContext).FindUnique("MessageUid={0}", commandDto.Id);

                var relAttachmentGroup = messageAA == null ? null : new RelAttachmentGroupFactory(objectContext)
                    .FindUnique("RelAttachmentGroupUid={0}", messageAA.RelAttachmentGroupUid);

                if (relAttachmentGroup != null)
                {

                    var attachmentGroup = new AttachmentGroupFactory(objectContext)
                        .FindUnique("AttachmentGroupUid={0}", relAttachmentGroup.AttachmentGroupUid);
                    // Notes are always overwritten, and a null Notes value clears them. The
                    // document name changes only when one is supplied.
                    attachmentGroup.Notes = commandDto.Notes?.Replace("\n", "\r\n");

                    if (commandDto.DocumentName != null)
                    {
                        attachmentGroup.Name = commandDto.DocumentName;
                    }
                }


                var attachmentFactory = new AttachmentFactory(objectContext);
                IEntityObjectList<Prm.BusinessObject.Attachment> attachmentList;
                // Attachments are gathered either from the related attachment group or, for a
                // voice message, from the group that holds the voice attachment. The list is null
                // when neither is present.
                if (messageAA?.RelAttachmentGroup != null)
                {
                    attachmentList = attachmentFactory.Find("AttachmentGroupUid = {0}",
                        messageAA.RelAttachmentGroup?.AttachmentGroupUid);
                }
                else if (messageAA != null && messageAA.VoiceAttachmentUid != Guid.Empty)
                {
                    var attach = new AttachmentFactory(objectContext)
                        .FindUnique("AttachmentUid = {0}", messageAA.VoiceAttachmentUid);
                    attachmentList = attachmentFactory.Find("AttachmentGroupUid = {0}", attach.AttachmentGroupUid);
                }
                else
                {
                    attachmentList = null;
                }

                if (attachmentList != null)
                {
                    foreach (var attachment in attachmentList)
                    {
                        // Every attachment and its group take the command's attachment type, even
                        // when AttachmentInfos is null.
                        attachment.AttachmentGroup.AttachmentTypeUid = commandDto.AttachmentTypeUid;
                        attachment.AttachmentTypeUid = commandDto.AttachmentTypeUid;
                    }

                    foreach (var attachment in attachmentList)
                    {
                        if (commandDto.AttachmentInfos == null)
                        {
                            break;
                        }

                        // Only the first entry with a matching AttachmentUid is used, and
                        // attachments without an entry keep their name. For an attachment with
                        // extension ".pdf", the name "report" becomes "report.pdf" and
                        // "report.pdf" is kept unchanged.
                        var attachmentDemoDtoSelection = commandDto.AttachmentInfos.Where(x => x.AttachmentUid == attachment.AttachmentUid);
                        if (attachmentDemoDtoSelection != null && attachmentDemoDtoSelection.Count() >= 1)
                        {
                            var attachmentDemoDto = attachmentDemoDtoSelection.First();
                            if (attachmentDemoDto.FileName.Contains(attachment.FileExtension))
                            {
                                attachment.FileName = attachmentDemoDto.FileName;

                            }
                            else
                            {
                                attachment.FileName = attachmentDemoDto.FileName + attachment.FileExtension;
                            }
                        }
                    }
                }

                if (messageAA != null && messageAA.RelAttachmentGroupUid != Guid.Empty)
                {
                    var tempRel = new RelAttachmentGroupFactory(objectContext)
                        .FindFirst("RelAttachmentGroupUid = {0}", messageAA.RelAttachmentGroupUid);
                    // Relinking happens only when the first observation order in the command
                    // belongs to the message's patient, or when no order is given.
                    if (tempRel != null && isPatientMatchCheck(objectContext, messageAA.Message.PersonUid, commandDto))
                    {
                        var newItemsToLink = CreateListOfItemsToLink(commandDto);

                        // Unlinking runs before linking, so after both calls the group's links
                        // match newItemsToLink.
                        _messageLinkingService.UnlinkNoLongerLinkedItems(objectContext, tempRel, newItemsToLink);
                        _messageLinkingService.LinkUnlinkedItems(objectContext, commandDto.AttachmentTypeUid, tempRel, newItemsToLink);
                    }
                }

                if (messageAA != null)
                {
                    if (commandDto.Approved || commandDto.Rejected)
                    {
                        // A decision is recorded only once. When the record is already approved or
                        // rejected, later commands skip this whole block, including the note, the
                        // timestamps and the HL7 trigger. If the command sets both flags, approval
                        // wins.
                        if (!messageAA.Rejected && !messageAA.Approved)
                        {
                            if (commandDto.Approved)
                            {
                                messageAA.SetApproved(commandDto.Approved, commandDto.ApproveProviderUid);

                                managementLogEntry = "The attachment was approved.";

                                var defaultGuidVoice = Guid.Empty;
                                // A voice message keeps its dictated text in an RTF attachment in
                                // the same group. The bytes of that RTF are decoded as UTF-8 and
                                // merged back into the note for the voice attachment.
                                if (messageAA.VoiceAttachmentUid != defaultGuidVoice)
                                {
                                    // need to sync the voice section
                                    var tempAttachment =
                                        new AttachmentFactory(objectContext).FindFirst("AttachmentUid={0}",
                                            messageAA.VoiceAttachmentUid);
                                    var tempAssociatedRtfAttachment =
                                        new AttachmentFactory(objectContext).FindFirst(
                                            "AttachmentGroupUid={0} and AttachmentContentType = 'rtf'",
                                            tempAttachment.AttachmentGroupUid);

                                    var inNote = new InNoteTextSection
                                    {
                                        RawFileText = Encoding.UTF8.GetString(tempAssociatedRtfAttachment.AttachmentData,
                                            0,
                                            tempAssociatedRtfAttachment.AttachmentData.Length)
                                    };

                                    inNote.MergeInNote(messageAA.VoiceAttachmentUid, defaultGuidVoice, objectContext, true);
                                }
                            }
                            else if (commandDto.Rejected)
                            {
                                messageAA.Rejected = commandDto.Rejected;
                                managementLogEntry += "The attachment was rejected.";

                                string errorMsg = null;
                                string errorMsgs = null;
                                // Only the first attachment in the list is moved to the rejected
                                // store. Any error text it reports makes the command fail before
                                // the approval timestamps and the note are set.
                                if (attachmentList != null && attachmentList.Count > 0)
                                {
                                    MoveAttachmentToRejectedServer.MoveAttachmentToRejected(objectContext,
                                        commandDto.ApproveProviderUid, attachmentList[0].AttachmentUid,
                                        out errorMsg);
                                    if (!string.IsNullOrEmpty(errorMsg))
                                    {
                                        if (!string.IsNullOrEmpty(errorMsgs))
                                        {
                                            errorMsgs += "; " + errorMsg;
                                        }
                                        else
                                        {
                                            errorMsgs = errorMsg;
                                        }
                                    }
                                }

                                if (!string.IsNullOrEmpty(errorMsgs))
                                {
                                    return CommandResult.Failure<AttachmentApprovalMessageDto>(errorMsgs);
                                }
                            }

                            // The audit fields are set only when a decision is recorded in this
                            // call.
                            messageAA.LastModifiedByUid = commandDto.ApproveProviderUid;
                            messageAA.LastModifiedDate = DateTime.Now;

                            if (!string.IsNullOrEmpty(managementLogEntry))
                            {
                                // The note is created in the context and saved with everything
                                // else at the end of the method.
                                var factory = new MessageNoteFactory(objectContext);
                                var messageNote = factory.CreateObject();
                                messageNote.MessageUid = message.MessageUid;
                                messageNote.CreatedByUid = user.UserUid;
                                messageNote.Note = managementLogEntry;
                            }

                            var xmlTransMessage = new XmlDocument();
                            Guid attachmentGroupUid;
                            // The attachment group id is read from the ATTACHMENTGROUP element of
                            // the message XML. When that text is missing or is not a GUID it
                            // becomes Guid.Empty, which matches no group, so no HL7 action is
                            // queued.
                            if (message.MessageXML != null)
                            {
                                xmlTransMessage.LoadXml(message.MessageXML);
                                var attachGrpUid = getMessageElement(xmlTransMessage, "ATTACHMENTGROUP");
                                attachmentGroupUid = Guid.TryParse(attachGrpUid, out attachmentGroupUid) ? attachmentGroupUid : Guid.Empty;

                                var attachmentGroup = new AttachmentGroupFactory(objectContext)
                                    .FindFirst("AttachmentGroupUid = {0}", attachmentGroupUid);
                                if (attachmentGroup != null)
                                {
                                    var relAttach = new RelAttachmentGroupFactory(objectContext)
                                        .FindFirst("AttachmentGroupUid = {0}", attachmentGroupUid);
                                    if (relAttach != null)
                                        TriggerHL7ActionObject(objectContext, messageAA, relAttach);
                                }
                            }
                        }
                    }
                }

                // This is the only save. Everything created, edited or deleted above, including
                // the work done in the helpers, is written together here.
                ObjectContextUtil.SaveChangesWithAudit(objectContext, "user", string.Empty);
            }
            catch (Exception e)
            {
                // Every exception ends up here, including a malformed billing-provider GUID or
                // malformed XML, and the caller gets the same generic message whatever the cause.
                Framework.Util.Logging.LogException(logger, string.Format("Error"), e);
                return CommandResult.Failure<AttachmentApprovalMessageDto>("Error saving the message");
            }


            var result = new AttachmentApprovalMessageDto
            {

            };

            return result;
        }

        /// <summary>
        /// Soft-deletes each care-management log that the command marks as deleted by setting
        /// IsDelete. It stops at the first id that cannot be found and returns an error, and logs
        /// flagged before that point remain flagged in the context. A command without CCMDto or
        /// without logs returns null and does nothing.
        /// </summary>
        public string updateMinutesLogForDeleted(ObjectContext objectContext, UpdateAAMessageCommandDto commandDto)
        {

            var managementLogEntry = commandDto.CCMDto?.CareManagementLogs;
            if (managementLogEntry == null)
            {
                return null;
            }

            foreach (var logDto in managementLogEntry)
            {
                if (logDto.IsDeleted)
                {
                    var log = new PatientCareManagementLogFactory(objectContext).FindObject(logDto.Id);
                    if (log == null)
                    {
                        return "Care Management Log entry can not be found";
                    }

                    if (!log.IsDelete)
                    {
                        log.IsDelete = true;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Keeps at most one APCM log per patient and message in step with the guide-tier checkbox.
        /// The log is found by patient, by the message when its id is not empty, and by Sent,
        /// Received and IsAPCM all being set. An existing log is deleted when the box is cleared,
        /// and one is created when the box is set and none exists. When the log already exists and
        /// the box is set, nothing changes.
        /// </summary>
        private void UpdateGuide(ObjectContext oc, UpdateAAMessageCommandDto updateDto)
        {
            var newMessage = new MessageFactory(oc).FindUnique("MessageUid={0}", updateDto.Id);
            var fs = new FetchSpecification(typeof(PatientCareManagementLog));
            var qual = new DynamicQualifier();
            qual.AppendCondition("PatientUid", newMessage.PersonUid);
            if (newMessage.MessageUid != Guid.Empty)
            {
                qual.AppendCondition("LoggedFromMessageUid", newMessage.MessageUid);
            }

            qual.AppendCondition("Sent", 1);
            qual.AppendCondition("Received", 1);
            qual.AppendCondition("IsAPCM", 1);
            fs.Qualifier = qual.Qualifer;
            var pcml = new PatientCareManagementLogFactory(oc).FindFirst(fs);

            if (pcml != null)
            {
                if (!updateDto.CCMDto.IsGuideTier)
                {
                    pcml.Delete(); //delete case if the check box was not checked
                    return;
                }
            }
            else if (updateDto.CCMDto.IsGuideTier)
            {
                var newAPCM = new PatientCareManagementLogFactory(oc).CreateObject();
                newAPCM.PatientUid = newMessage.PersonUid;
                if (updateDto.CCMDto.BillingProvider != null)
                {
                    // BillingProvider arrives as text. Guid.Parse throws on a malformed value, and
                    // that exception aborts the whole update through the caller's catch block.
                    // Without a billing provider, the approving provider is used.
                    newAPCM.ProviderUid = Guid.Parse(updateDto.CCMDto.BillingProvider);
                }
                else
                {
                    newAPCM.ProviderUid = updateDto.ApproveProviderUid;
                }

                // Unlike the minutes rows, the APCM log is dated when the message was created, and
                // it starts unapproved with every other program flag cleared.
                newAPCM.LogDate = newMessage.CreatedDate;
                newAPCM.LoggedFromMessageUid = newMessage.MessageUid;
                newAPCM.IsApproved = false;
                newAPCM.IsCPO = false;
                newAPCM.IsCCM = false;
                newAPCM.IsBHI = false;
                newAPCM.BHIGeneral = false;
                newAPCM.BHICOCM = false;
                newAPCM.IsAPCM = true;
                newAPCM.Sent = true;
                newAPCM.Received = true;
                newAPCM.LastModifiedDate = DateTime.Now;
                newAPCM.LastModifiedByUid = updateDto.ApproveProviderUid;
            }
        }

        /// <summary>
        /// Creates a new minutes log every time it is called rather than updating an earlier one,
        /// so resending the same minutes adds another row. It is dated now, and its program flags
        /// come straight from the command.
        /// </summary>
        private void UpdateCCMCase(ObjectContext oc, UpdateAAMessageCommandDto updateDto)
        {
            var newMessage = new MessageFactory(oc).FindUnique("MessageUid={0}", updateDto.Id);

            var newPcml = new PatientCareManagementLogFactory(oc).CreateObject();
            newPcml.PatientUid = newMessage.PersonUid;
            if (updateDto.CCMDto.BillingProvider != null)
            {
                newPcml.ProviderUid = Guid.Parse(updateDto.CCMDto.BillingProvider);
            }
            else
            {
                newPcml.ProviderUid = updateDto.ApproveProviderUid;
            }

            newPcml.LogDate = DateTime.Now;
            newPcml.LogMinutesNull = updateDto.CCMDto.LoggedMinutes;
            newPcml.LoggedFromMessageUid = newMessage.MessageUid;
            newPcml.IsApproved = updateDto.CCMDto.MinutesApproved;
            newPcml.IsCPO = updateDto.CCMDto.IsCpo;
            newPcml.IsCCM = updateDto.CCMDto.IsCcm;
            newPcml.IsBHI = updateDto.CCMDto.IsBhi;
            newPcml.BHIGeneral = updateDto.CCMDto.IsBHIGeneral;
            newPcml.BHICOCM = updateDto.CCMDto.IsBhiCocm;
            newPcml.LastModifiedDate = DateTime.Now;
            newPcml.LastModifiedByUid = updateDto.ApproveProviderUid;
            newPcml.MedicalDecisionComplexityHighOrMedium = updateDto.CCMDto.ComplexDecisionMaking;
        }
            
        /// <summary>
        /// Queues outbound HL7 actions for an approved or rejected attachment whose group is tied
        /// to a lab order. It returns without queuing anything when the order, its laboratory, the
        /// matching partner, the partner's settings or the sendBase64MDM option is missing, or when
        /// that option is not "true" in any letter case.
        /// </summary>
        private void TriggerHL7ActionObject(ObjectContext objectContext, MessageAA messageAA, RelAttachmentGroup relAttachmentGroup)
        {
            var observationOrder = new ObservationOrderFactory(objectContext).FindFirst("ObservationOrderUid = {0}", relAttachmentGroup.ObservationOrderUid);
            if (observationOrder == null) return;

            if (observationOrder.Laboratory == null) return;
            var hl7Partner = new HL7PartnerFactory(objectContext).FindFirst("ExternalId= {0}", observationOrder.Laboratory.ExternalID);
            if (hl7Partner == null) return;

            if (hl7Partner.TransmissionSettings == null) return;
            var doc = new XmlDocument();
            doc.LoadXml(hl7Partner.TransmissionSettings);
            var sendBase64MDM = GetMessageOptionValue(doc, "sendBase64MDM");
            if (sendBase64MDM == null) return;
            if (!sendBase64MDM.ToUpper().Equals("TRUE")) return;

            // One action is created for each partner message flagged to send. For example, two
            // such messages queue two "Attachment" actions that both point to the same attachment
            // group.
            var hl7PartnerMessages = hl7Partner.HL7PartnerMessageHL7Partner.Find("Send = {0}", 1);
            foreach (var hl7PartnerMessage in hl7PartnerMessages)
            {
                var hl7ActionTypeObjectFactory = new HL7ActionTypeObjectFactory(objectContext);
                var hl7ActionTypeObject = hl7ActionTypeObjectFactory.CreateObject();

                hl7ActionTypeObject.HL7PartnerMessageUid = hl7PartnerMessage.HL7PartnerMessageUid;
                hl7ActionTypeObject.ActionType = hl7PartnerMessage.SendFunction;
                hl7ActionTypeObject.ObjectType = "Attachment";
                hl7ActionTypeObject.ObjectUid = relAttachmentGroup.AttachmentGroupUid;
                hl7ActionTypeObject.LastModifiedDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Returns the inner text of the first direct child of the root element whose upper-cased
        /// name equals Element. Element must therefore be passed in upper case: a child named
        /// attachmentGroup matches "ATTACHMENTGROUP". Deeper descendants are not searched, and null
        /// is returned when nothing matches.
        /// </summary>
        private static string getMessageElement(XmlNode xMapping, string Element)
        {
            var xmlfirst = xMapping;

            if (xmlfirst.NodeType == XmlNodeType.Document)
            {
                xmlfirst = xmlfirst.FirstChild;

            }
            if (xmlfirst == null)
            {
                return null;
            }

            foreach (XmlNode node in xmlfirst.ChildNodes)
            {
                if (node.Name != null && node.Name.ToUpper().Equals(Element))
                {
                    return node.InnerText;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads a named attribute from the root element, for example returning "true" for a root
        /// written as Settings with sendBase64MDM="true". It returns null when the attribute is
        /// absent.
        /// </summary>
        private static string GetMessageOptionValue(XmlNode xMapping, string optionName)
        {
            var xmlfirst = xMapping;

            if (xmlfirst.NodeType == XmlNodeType.Document)
            {
                xmlfirst = xmlfirst.FirstChild;
            }

            if (xmlfirst.Attributes != null && xmlfirst.Attributes[optionName] != null)
            {
                return xmlfirst.Attributes[optionName].Value;
            }

            return null;
        }

        /// <summary>
        /// Makes the message's user assignments match the command's list. A null list leaves the
        /// assignments untouched. Otherwise, existing rows whose UserUid is not listed are deleted
        /// first, and then each listed id is looked up and its row is created or updated.
        /// </summary>
        private string updateAssignedUser(ObjectContext objectContext, UpdateAAMessageCommandDto commandDto)
        {
            if (commandDto.AssignedUsers == null)
            {
                return null;
            }

            string errorString = null;
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition("MessageUid", commandDto.Id);

            var messageUserFs = new FetchSpecification<MessageUser>(objectContext) {Qualifier = qualifier.Qualifer};

            var messageUsers = messageUserFs.GetObjects(false);
            var assignedUsers = new List<Guid>();
            foreach (var assignedUser in commandDto.AssignedUsers)
            {
                assignedUsers.Add(assignedUser.UserId);
            }

            foreach (var messageUser in messageUsers)
            {
                if (!assignedUsers.Contains(messageUser.UserUid))
                {
                    messageUser.Delete();
                }
            }

            var messageUserFactory = new MessageUserFactory(objectContext);

            if (commandDto.AssignedUsers == null)
            {
                return null;
            }

            foreach (var dto in commandDto.AssignedUsers.ToList())
            {
                var userFrameworkObj = new ViewFindUserAndUserGroupFactory(objectContext)
                    .FindFirst("UId = {0}", dto.UserId);

                // An id that is not a user or group but is found as a facility portal group is
                // skipped and gets no assignment row. Any other unknown id stops the loop and
                // fails the update, and rows already handled stay changed in the context.
                if (userFrameworkObj == null)
                {
                    var facilityPortalObj = new ViewFindUserAndUserGroupAndFacilityPortalGroupFactory(objectContext)
                        .FindFirst("UId ={0}", dto.UserId);

                    if (facilityPortalObj != null)
                        continue;

                    errorString = "Assigned User can not be found";
                    return errorString;

                }

                // The command's entry is marked as a user or a group. A group id is stored in
                // UserGroupUid and a user id in UserUid on the same kind of row.
                dto.IsUser = userFrameworkObj.UserGroupType != "Group";
                var messageUser = messageUserFactory.FindFirst("MessageUid={0} and UserUid={1}", commandDto.Id, dto.UserId);
                if (messageUser == null)
                    messageUser = messageUserFactory.CreateObject();

                messageUser.MessageUid = commandDto.Id;
                if (userFrameworkObj.UserGroupType == "Group")
                {
                    messageUser.UserGroupUid = userFrameworkObj.UId;
                }
                else
                {
                    messageUser.UserUid = userFrameworkObj.UId;
                }

                messageUser.LastModifiedDate = DateTime.Now;
                messageUser.LastModifiedByUid = commandDto.ApproveProviderUid;
            }

            return errorString;
        }

        /// <summary>
        /// Combines observation orders, referrals and provider relationships into one list of ids
        /// to link, in that order. Null collections are skipped and duplicates are kept.
        /// </summary>
        private IList<Guid> CreateListOfItemsToLink(UpdateAAMessageCommandDto commandDto)
        {
            var temp = new List<Guid>();

            if (commandDto.ObservationOrders != null)
            {
                temp.AddRange(commandDto.ObservationOrders);
            }
            if (commandDto.PatientReferrals != null)
            {
                temp.AddRange(commandDto.PatientReferrals);
            }
            if (commandDto.PatientProviderRelationships != null)
            {
                temp.AddRange(commandDto.PatientProviderRelationships);
            }

            return temp;
        }

        /// <summary>
        /// Checks only the first observation order in the command. It returns true when there is
        /// none or when the order cannot be found, and otherwise returns whether that order's
        /// patient is the message's person.
        /// </summary>
        private bool isPatientMatchCheck(ObjectContext objectContext, Guid personUid, UpdateAAMessageCommandDto commandDto)
        {
            var firstObservationOrderUid = commandDto.ObservationOrders?.FirstOrDefault() ?? Guid.Empty;

            if (firstObservationOrderUid == Guid.Empty)
            {
                return true; // short ciruit if base attachment doesn't come with observation order.
            }
            else
            {
                
                var obvOrderPatientAssurity =
                    new ObservationOrderFactory(objectContext).FindObject(firstObservationOrderUid);
                if(obvOrderPatientAssurity == null) {return true;}
                return obvOrderPatientAssurity.PatientUid == personUid;
            }
        }
    }
}
