/*
 * Builds an attachment-approval Message and its linked records inside the caller's ObjectContext
 * from an AttachmentApprovalMessageCreationDto. Create runs the steps in a fixed order: it makes
 * the Message with a fresh uid, adds a MessageAA row that ties that uid to the attachment group,
 * links the RelAttachmentGroup back to the message, and adds a MessageNote only when note text is
 * given. Nothing here calls SaveChanges, so the new objects stay in the given context until the
 * caller saves it. The MessageAA notes come from the DTO content, either filtered or converted
 * from HTML, with a fixed label as the fallback.
 */
using System;
using System.Data.SqlClient;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Services.Attachments;
using cyviRix.FrameworkBO.Services.Attachments.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using Neo;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Messages {
    public class IcAttachmentApprovalMessageCreator : IIcAttachmentApprovalMessageCreator {
        public Message Create(ObjectContext objectContext, AttachmentApprovalMessageCreationDto aaCreationDto) {
            if (aaCreationDto == null) {
                throw new ArgumentNullException(nameof(aaCreationDto));
            }

            // CreateMessage must run first, because every later step reads message.MessageUid.
            var message = CreateMessage(objectContext, aaCreationDto);
            CreateMessageAA(objectContext, aaCreationDto, message);
            SetRagMessageUid(objectContext,  message.MessageUid, aaCreationDto.RelAttachmentGroupUid);
            CreateMessageNoteIfNeeded(objectContext, message.MessageUid, aaCreationDto);
            return message;
        }

        private void SetRagMessageUid(ObjectContext objectContext, Guid messageUid, Guid relAttachmentGroupUid) {
            var ragFactory = new RelAttachmentGroupFactory(objectContext);
            // The {0} placeholder is filled from the argument that follows, so the group is looked
            // up by its uid.
            var rag = ragFactory.FindFirst("RelAttachmentGroupUid = {0}", relAttachmentGroupUid);
            if (rag == null) {
                return;
            }
            
            // An existing link is kept: a group already tied to another message is not repointed,
            // and an empty uid never overwrites anything.
            if (rag.MessageUid != Guid.Empty || messageUid == Guid.Empty) {
                return;
            }

            rag.MessageUid = messageUid;
        }


        private Message CreateMessage(ObjectContext objectContext, AttachmentApprovalMessageCreationDto aaCreationDto) {
             var messageFactory = new MessageFactory(objectContext);
            // The uid is assigned up front so that MessageAA and MessageNote can reference the
            // message before anything is saved.
            var message = messageFactory.CreateObject(Guid.NewGuid());
            message.PersonUid = aaCreationDto.PersonUid;
            message.MessageTypeUid = SystemGuid.AAMessageType;
            // An empty subtype leaves whatever value the factory gave the new message.
            if (aaCreationDto.MessageSubTypeUid != Guid.Empty) {
                message.MessageSubTypeUid = aaCreationDto.MessageSubTypeUid;
            }
            message.CreatedDateTime = DateTime.Now;
            message.MessageUrgencyUid = aaCreationDto.MessageUrgencyUid;
            // A blank or whitespace-only external id is not copied, so the property keeps its
            // default.
            if (!string.IsNullOrWhiteSpace(aaCreationDto.ExternalMessageId)) {
                message.ExternalMessageId = aaCreationDto.ExternalMessageId;
            }
            return message;
        }

        private void CreateMessageAA(ObjectContext objectContext, AttachmentApprovalMessageCreationDto aaCreationDto, Message message) {
            var messageAAFactory = new MessageAAFactory(objectContext);
            var messageAA =  messageAAFactory.CreateObject();
            messageAA.MessageUid = message.MessageUid;
            messageAA.RelAttachmentGroupUid = aaCreationDto.RelAttachmentGroupUid;
            messageAA.Notes = GetMessageText(aaCreationDto);
            // The first non-null phone of Phone1 through Phone4 is copied, in that order. If the
            // person is missing or has no phones, the MessageAA phone is left as created.
            var person = FindPerson(objectContext, aaCreationDto.PersonUid);
            if(person != null) {
                if(person.Phone1 != null) {
                    messageAA.Phone.CopyFrom(person.Phone1);
                }
                else if(person.Phone2 != null) {
                    messageAA.Phone.CopyFrom(person.Phone2);
                }
                else if(person.Phone3 != null) {
                    messageAA.Phone.CopyFrom(person.Phone3);
                }
                else if(person.Phone4 != null) {
                    messageAA.Phone.CopyFrom(person.Phone4);
                }
            }
        }

        private void CreateMessageNoteIfNeeded(ObjectContext objectContext, Guid messageUid,
            AttachmentApprovalMessageCreationDto aaCreationDto) {
            // Blank or whitespace-only note text creates no MessageNote at all.
            if (string.IsNullOrWhiteSpace(aaCreationDto.MessageNoteText)) {
                return;
            }

            var messageNote = objectContext.CreateObject<MessageNote>();
            messageNote.MessageUid = messageUid;
            messageNote.Note = aaCreationDto.MessageNoteText;
        }


        /// <summary>
        /// Returns the filtered description when it is non-blank, and otherwise the content
        /// converted from HTML to plain text. A null DTO, null content or any exception during
        /// conversion yields the fixed "Attachment Approval" label.
        /// </summary>
        private string GetMessageText(AttachmentApprovalMessageCreationDto aaCreationDto) {
            try {
                if (aaCreationDto?.Content == null) {
                    return "Attachment Approval";
                }

                string description = cyviRix.FrameworkBO.DravaTo.Messages.IcMessageContentFilter.FilterAttachmentApprovalMessageContent(aaCreationDto.Content);
                if (!string.IsNullOrWhiteSpace(description)) {
                    return description;
                }

                return StringConverts.ConvertHtmlToText(aaCreationDto.Content);
            }
            catch (Exception) {
                return "Attachment Approval";
            }
        }

        private Person FindPerson(ObjectContext objectContext, Guid personUid) {
            return objectContext.GetObjectFromTable<Person>(personUid);
        }
    }
}
