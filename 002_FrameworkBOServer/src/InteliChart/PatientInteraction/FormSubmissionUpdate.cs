/*
 * Fetches a condensed PDF of a submitted form through a request processor and stores it for the
 * person named by the submission. The PDF is saved as an attachment group, a link row and an
 * attachment, and a message with an approval record is then routed to the listed users. Update
 * runs everything in one object context. If the PDF fetch fails it returns false before any entity
 * is created. Otherwise it saves twice: first the attachment rows, then the message and its
 * recipients. When no listed user resolves, the message goes to the registration user group
 * instead.
 */
using Neo;
using System.Collections.Generic;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Models.Forms;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class FormSubmissionUpdate : IFormSubmissionUpdate
    {
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly IInteliChartRequestProcessorFactory _inteliChartRequestProcessorFactory;
        private readonly IInteliChartLogger _inteliChartLogger;
        /// <summary>
        /// Key passed to the request processor factory to select the processor that returns the
        /// condensed form PDF.
        /// </summary>
        private const string PayloadName = "SubmittedCondensedFormPdf";

        public FormSubmissionUpdate(
            IAppServerDbContext appServerDbContext,
            IInteliChartRequestProcessorFactory inteliChartRequestProcessorFactory,
            IInteliChartLogger logger)
        {
            _appServerDbContext = appServerDbContext;
            _inteliChartRequestProcessorFactory = inteliChartRequestProcessorFactory;
            _inteliChartLogger = logger;
        }

        /// <summary>
        /// Returns false only when the PDF fetch fails, and true after both saves succeed; a parse
        /// failure or save error surfaces as an exception instead.
        /// </summary>
        public bool Update(FormSubmission formSubmission)
        {
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext(nameof(FormSubmissionUpdate)))
            {
                var pdfResult = SendFormRequestToInteliChart(formSubmission.Id);
                if (!pdfResult.IsSuccess)
                {
                    return false;
                }

                // Guid.Parse throws FormatException for a VendorPersonId that is not a GUID; at
                // this point nothing has been created or saved.
                var personUidFromVendorPersonId = Guid.Parse(formSubmission.VendorPersonId);

                var relAttachmentGroup = objectContext.CreateObject<RelAttachmentGroup>();
                relAttachmentGroup.PersonUid = personUidFromVendorPersonId;
                relAttachmentGroup.LastModifiedDate = DateTime.UtcNow;

                var attachmentGroup = objectContext.CreateObject<AttachmentGroup>();
                attachmentGroup.Name = formSubmission.Title;
                attachmentGroup.Notes = formSubmission.Description;
                attachmentGroup.LastModifiedDate = DateTime.UtcNow;
                attachmentGroup.AttachmentTypeUid = SystemGuid.AttachmentTypePremiumPatientPortalForm;
                relAttachmentGroup.AttachmentGroup = attachmentGroup;

                var attachment = objectContext.CreateObject<Attachment>();
                attachment.AttachmentGroup = attachmentGroup;
                attachment.DisplayOrder = 0;
                attachment.AttachmentContentType = "pdf";
                // Size is the PDF byte count, so a 2048-byte result stores 2048.
                attachment.AttachmentContentSize = pdfResult.Result.Length;
                attachment.AttachmentTypeUid = SystemGuid.AttachmentTypePremiumPatientPortalForm;
                attachment.FileName = formSubmission.Title + ".pdf";
                attachment.FileExtension = ".pdf";
                attachment.RawAttachment.AttachmentContent = pdfResult.Result;
                attachment.LastModifiedDate = DateTime.UtcNow;

                // The attachment rows are saved here, before the message exists, so they persist
                // even if building the message later throws.
                objectContext.SaveChanges();

                var message = CreateMessage(objectContext, personUidFromVendorPersonId, formSubmission.Id, formSubmission.Title);
                var aaMessage = CreateAAMessage(objectContext);
                // The link row and the approval record both point at the same message, tying the
                // attachment group to it from two sides.
                aaMessage.RelAttachmentGroup = relAttachmentGroup;
                aaMessage.Message = message;
                relAttachmentGroup.Message = message;
                var messageUsers = new List<Guid>();

                // Entries that are not GUIDs are skipped without logging; GUIDs with no matching
                // Person are logged and skipped, so only resolved users become recipients.
                foreach (var user in formSubmission.ToVendorUserList)
                {
                    if (Guid.TryParse(user, out var result))
                    {
                        var userPerson = objectContext.GetObject<Person>(result);
                        if (userPerson != null)
                        {
                            messageUsers.Add(result);
                        }
                        else
                        {
                            _inteliChartLogger.Instance().Error($"User uid {result} not found for FormSubmissionUpdate with message id {formSubmission.Id}");
                        }
                    }
                }

                foreach (var userId in messageUsers)
                {
                    CreateMessageUser(objectContext, userId, message);
                }

                // Fallback when the list is empty or none of its entries resolved, e.g. ["x",
                // unknown-guid] gives no users and so one group recipient.
                if (!messageUsers.Any())
                {
                    CreateDefaultRecipients(objectContext, message);
                }

                // Second save persists the message, approval record, link update and recipient
                // rows.
                objectContext.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// Serializes the submission id as JSON and sends it to the processor chosen by
        /// PayloadName. A missing response, a non-success send result or a local reject gives a
        /// fixed failure message. The raw return is then deserialized; a null result or Success not
        /// true gives its ErrorMessage or "Result not found". Otherwise the PDF bytes are returned,
        /// converted implicitly to a successful CommandResult.
        /// </summary>
        public CommandResult<byte[]> SendFormRequestToInteliChart(SecureId id)
        {
            var (requestProcessor, processor) = _inteliChartRequestProcessorFactory.GetInstance(PayloadName);

            var sendParams = new SubmittedCondensedFormPdfPayloadParameters()
            {
                FormSubmissionId = id
            };

            var payload = requestProcessor.Send(processor, JsonConvert.SerializeObject(sendParams), false);

            if (payload == null || payload.SendResult != SendResponseResultType.Success || payload.IsLocalReject)
            {
                return CommandResult.Failure<byte[]>("Failed to get result from API call $SubmittedCondensedFormPdf", null);
            }

            var data = JsonConvert.DeserializeObject<SubmittedCondensedFormPdfResultDto>(payload.RawReturn);
            if (data?.Success != true)
            {
                return CommandResult.Failure<byte[]>(data?.ErrorMessage ?? "Result not found", null);
            }
            return data.PdfData;
        }

        /// <summary>
        /// Builds the message header from the form title and stores an XML serialization of a DTO
        /// holding only the submission id in MessageXML.
        /// </summary>
        private Message CreateMessage(ObjectContext objectContext, Guid personUid, SecureId id, string formTitle)
        {
            var message = objectContext.CreateObject<Message>();
            message.PersonUid = personUid;
            message.MessageTypeUid = SystemGuid.AAMessageType;
            message.MessageSubTypeUid = SystemGuid.PremiumPortalMessageWithAttachmentMessageSubType;
            message.Header = "Premium Patient Portal Incoming Form Message: " + formTitle;
            message.LastModifiedDate = DateTime.UtcNow;
            var messageXml = new FormSubmissionResponseDto { Id = id };

            using (var stringWriter = new StringWriter())
            {
                var xmlSerializer = new XmlSerializer(messageXml.GetType());
                xmlSerializer.Serialize(stringWriter, messageXml);
                message.MessageXML = stringWriter.ToString();
            }

            return message;
        }

        /// <summary>
        /// The approval record starts neither approved nor rejected and without a clinical
        /// document.
        /// </summary>
        private MessageAA CreateAAMessage(ObjectContext objectContext)
        {
            var messageAA = objectContext.CreateObject<MessageAA>();
            messageAA.Notes = CreateAANote();
            messageAA.Approved = false;
            messageAA.Rejected = false;
            messageAA.HasClinicalDocument = false;

            return messageAA;
        }

        private string CreateAANote()
        {
            return $"Premium Patient Portal Incoming Form Message";
        }

        /// <summary>
        /// Recipient addressed to a single user by uid.
        /// </summary>
        private MessageUser CreateMessageUser(ObjectContext objectContext, Guid recipentPersonUid, Message message)
        {
            var recipient = objectContext.CreateObject<MessageUser>();
            recipient.UserUid = recipentPersonUid;
            recipient.Message = message;

            return recipient;
        }

        /// <summary>
        /// Recipient addressed to the registration user group rather than to a user uid.
        /// </summary>
        private MessageUser CreateDefaultRecipients(ObjectContext objectContext, Message message)
        {
            var recipient = objectContext.CreateObject<MessageUser>();
            recipient.UserGroupUid = SystemGuid.USERGROUP_REGISTRATION;
            recipient.Message = message;

            return recipient;
        }
    }
}
