/*
 * Edits and inspects stored attachments through Neo factories and the shared object context.
 * SaveAttachment follows the attachment to its group, relation row and message, fills in missing
 * message XML, then replaces the content with decoded PDF bytes and saves. GetAttachmentHandlerAQN
 * strips punctuation from the stored extension, looks up an active handler row for it, and reports
 * that handler's auto-open flag and viewer type name.
 */
using AppService.Core.Models.Attachments;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Attachment;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Linq;

namespace cyviRix.FrameworkBO.TestingAttachmentName
{
    public class AttachmentService : IAttachmentService
    {
        /// <summary>
        /// Replaces the attachment's content with the base64 PDF from the DTO and updates the
        /// modified dates. An unknown attachment id or a missing linked message row returns a failure.
        /// Missing group, relation or message rows are not checked before they are dereferenced.
        /// </summary>
        public CommandResult<EditAttachmentDto> SaveAttachment(ObjectContext objectContext, EditAttachmentDto editAttachmentDto)
        {
            var attFactory = new AttachmentFactory(objectContext);
            var attachment = attFactory.FindObject(editAttachmentDto.AttachmentUid);

            if (attachment == null)
            {
                return CommandResult.Failure<EditAttachmentDto>("Invalid AttachmentId.");
            }
            
            var relFactory = new RelAttachmentGroupFactory(objectContext);
            // The relation row is found by the attachment's group id and supplies the MessageUid
            // used for the message lookups below.
            var relAttachment = relFactory.FindUnique("AttachmentGroupUid = {0}", attachment.AttachmentGroupUid);

            var groupFactory = new AttachmentGroupFactory(objectContext);
            var group = groupFactory.FindObject(attachment.AttachmentGroupUid);

            var msgAAFactory = new MessageAAFactory(objectContext);
            var messageAA = msgAAFactory.FindFirst("MessageUid = {0}", relAttachment.MessageUid);

            if (messageAA == null)
            {
                return CommandResult.Failure<EditAttachmentDto>("Invalid MessageUid.");
            }

            var messageFactory = new MessageFactory(objectContext);
            var message = messageFactory.FindFirst("MessageUid = {0}", messageAA.MessageUid);

            if (message.MessageXML == null)
            {
                // A message without XML gets minimal settings XML pointing at the attachment's
                // group id.
                message.MessageXML = string.Format("<settings> <Attachmentgroup>{0}</Attachmentgroup> </settings>",
                    attachment.AttachmentGroupUid);
            }

            try
            {
                // Invalid base64 throws a FormatException, which the catch below turns into a
                // failure before any field is changed.
                var byteArray = System.Convert.FromBase64String(editAttachmentDto.Data);

                attachment.RawAttachment.AttachmentContent = byteArray;
                // Both the attachment and its group get the same UTC-based modification time.
                attachment.LastModifiedDate = DateTime.UtcNow;
                group.LastModifiedDate = DateTime.UtcNow;
                attachment.FileExtension = ".pdf";
                attachment.AttachmentContentType = ".pdf";

                // The ForceUpdate flag is added only once, and only when the context has an
                // ExtendedProperties dictionary.
                if (objectContext.ExtendedProperties != null && !objectContext.ExtendedProperties.ContainsKey("ForceUpdate"))
                {
                    objectContext.ExtendedProperties.Add("ForceUpdate", true);
                }

                objectContext.SaveChanges(true, 30, null, null);
            }
            catch (System.Exception e)
            {
                // The failure message carries the full exception text, including the stack trace.
                return CommandResult.Failure<EditAttachmentDto>(e.ToString());
            }

            // The caller's DTO is returned unchanged as the success value.
            return CommandResult.Success(editAttachmentDto);
        }

        public CommandResult<AttachmentHandlerOptionsDto> GetAttachmentHandlerAQN(ObjectContext objectContext,
            Guid id)
        {
            var attachment = new AttachmentFactory(objectContext).FindObject(id);

            if (attachment == null)
            {
                return CommandResult.Failure<AttachmentHandlerOptionsDto>("Invalid AttachmentId.");
            }

            var attachmentHandlerOptionsDto = new AttachmentHandlerOptionsDto();
            string attachmentExtension = attachment.FileExtension;
            // Punctuation is removed, so ".pdf" becomes "pdf" before the handler lookup.
            attachmentExtension = new string(attachmentExtension.Where(c => !Char.IsPunctuation(c)).ToArray());

            // now see if there's a viewer for this file type
            var dynamicQualifier = new DynamicQualifier();
            // The cleaned extension is matched against FileNameWildcard with a like condition.
            dynamicQualifier.AppendConditionLike("FileNameWildcard", attachmentExtension, true, true);
            // Only handlers with Inactive equal to 0 are considered.
            dynamicQualifier.AppendCondition("Inactive", 0);

            var fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListAttachmentHandler), true))
            {
                Qualifier = dynamicQualifier.Qualifer,
                FetchLimit = 1
            };

            var attachmentHandler = objectContext.GetObjects(fetchSpec);
            var attachmentObjects = attachmentHandler.ToArray();

            attachmentHandlerOptionsDto.Extension = attachmentExtension;
            if (attachmentObjects != null && attachmentObjects.Length > 0)
            {
                // AutoOpen is true only when the first row is a ListAttachmentHandler with
                // AutoOpen set; otherwise it keeps its default.
                attachmentHandlerOptionsDto.AutoOpen =
                    attachmentObjects[0] is ListAttachmentHandler handler && handler.AutoOpen;
            }

            // With no matching row or a null ViewerAQN, HandlerAQN is null and the method still
            // returns Success.
            if (attachmentObjects == null || attachmentObjects.Length == 0 ||
                       attachmentObjects[0].GetProperty("ViewerAQN") == null)
            {
                attachmentHandlerOptionsDto.HandlerAQN = null;
            }
            else // found a viewer
            {
                attachmentHandlerOptionsDto.HandlerAQN = attachmentObjects[0].GetProperty("ViewerAQN").ToString();
            }

            return CommandResult.Success(attachmentHandlerOptionsDto);
        }
    }
}
