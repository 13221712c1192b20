/*
 * Downloads the attachments of a portal message from InteliChart and stores them as one "Patient
 * Input" attachment group for a person. Download requests each attachment's data in turn through
 * the "GetAttachmentData" processor. Each valid response becomes AttachmentCreationData, and each
 * invalid one becomes note text. When at least one attachment arrives, all of them are created
 * together through the attachment creation service, and the result records the count and the group
 * uids. Otherwise the result carries only a note pointing the user to the Practice Portal. Invalid
 * responses are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Services.Attachments;
using cyviRix.FrameworkBO.Services.Attachments.Interfaces;
using cyviRix.FrameworkBO.Services.Attachments.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Messages {
    public class IcMessageDownloadAttachments : FrameworkBO.Server.InteliChart.Interfaces.IIcMessageDownloadAttachments {
        private readonly FrameworkBO.Server.InteliChart.Interfaces.IGetAttachmentData _getAttachmentData;
        private readonly IAttachmentCreationService _attachmentCreationService;
        private readonly FrameworkBO.Server.InteliChart.Interfaces.IRequestPayloadConfig _requestPayloadConfig;
        private readonly IInteliChartLogger _logger;

        public IcMessageDownloadAttachments(FrameworkBO.Server.InteliChart.Interfaces.IGetAttachmentData getAttachmentData,
            IAttachmentCreationService attachmentCreationService, FrameworkBO.Server.InteliChart.Interfaces.IRequestPayloadConfig requestPayloadConfig,
            IInteliChartLogger logger) {
            _getAttachmentData = getAttachmentData;
            _attachmentCreationService = attachmentCreationService;
            _requestPayloadConfig = requestPayloadConfig;
            _logger = logger;
        }
        
        public IcDownloadAttachmentResult Download(ObjectContext objectContext, Guid personUid, string icMessageId,
            IEnumerable<IcMessageAttachment> attachmentsToDownload) {
            var downloadAttachmentResult = new IcDownloadAttachmentResult();
            // A blank message id returns an empty result without sending any request.
            if (string.IsNullOrWhiteSpace(icMessageId)) {
                return downloadAttachmentResult;
            }

            var attachmentsToCreate = new List<AttachmentCreationData>();
            foreach (var attachmentToDownload in attachmentsToDownload) {
                var (newAttachment, messageNote) = DownloadAttachment(attachmentToDownload,  personUid);
                if (newAttachment != null) {
                    attachmentsToCreate.Add(newAttachment);
                }

                // Each failed attachment overwrites the note, so only the last failure's text is
                // kept; with three attachments where the second and third fail, the third's text
                // remains.
                if (!string.IsNullOrWhiteSpace(messageNote)) {
                    downloadAttachmentResult.MessageNoteText = messageNote;
                }
            }

            // When nothing downloaded, the generic "No Attachments available" text replaces any
            // specific error note collected in the loop.
            if (!attachmentsToCreate.Any()) {
                downloadAttachmentResult.MessageNoteText = CreateMessageNoteTextForNoAttachmentsDownloaded();
                return downloadAttachmentResult;
            }

            CreateAttachments(objectContext, personUid, attachmentsToCreate, downloadAttachmentResult);
            return downloadAttachmentResult;
        }

        private List<cyviRix.Prm.BusinessObject.Attachment> CreateAttachments(ObjectContext objectContext,
            Guid personUid, List<AttachmentCreationData> attachmentsToCreate, IcDownloadAttachmentResult result) {
            var attachmentGroupName = "Patient Input";
            var creationData = AttachmentGroupCreationData.CreateAttachmentGroupCreationData(
                SystemGuid.AttachmentTypePatientInput, attachmentGroupName, personUid);
            // Every downloaded attachment goes into the same group, created in one call.
            creationData.AttachmentsToCreateList = attachmentsToCreate;
            var attachments = _attachmentCreationService.CreateAttachments(objectContext, creationData);
            // The group uids are read from the first attachment, since all attachments share the
            // group created above.
            result.DownloadedAttachmentCount = attachments.Count();
            result.AttachmentGroupUid = attachments[0].AttachmentGroupUid;
            result.RelAttachmentGroupUid = attachments[0].RelAttachmentGroup.RelAttachmentGroupUid;
            return attachments;
        }


        private (AttachmentCreationData creationData, string messageNote) DownloadAttachment(
            IcMessageAttachment attachmentToDownload, Guid personUid) {
            // Both MessageId and AttachmentId are filled from the attachment's EncryptedValue.
            var request = new IcGetAttachmentDataRequest() {
                MessageId = attachmentToDownload.EncryptedValue,
                PersonId = personUid,
                AttachmentId = attachmentToDownload.EncryptedValue
            };

            var requestProcessor =
                _requestPayloadConfig.GetProcessorConfig("GetAttachmentData");
            // Only the response (Item2) of the returned tuple is used; Item1 is ignored.
            var response = _getAttachmentData.SendOnDemand(requestProcessor, request).Item2;
            return CreateCreationData(response);
        }

        private (AttachmentCreationData creationData, string messageNote) CreateCreationData(
            IcGetAttachmentDataResponse result) {
            // Exactly one element of the tuple is set: creation data for a valid response, or note
            // text for an invalid one.
            if (IsValid(result)) {
                return (CreateCreationDataForDownloadedAttachment(result), null);
            }

            return (null, CreateMessageNoteTextForAttachmentNotDownloaded(result));
        }

        private AttachmentCreationData CreateCreationDataForDownloadedAttachment(
            IcGetAttachmentDataResponse result) {
            // The file extension is derived from the response's MIME type, and the name and bytes
            // are taken as returned.
            return AttachmentCreationData.CreateAttachmentCreationData(SystemGuid.AttachmentTypePatientInput,
                ImageFormatToFileExtension.FromMineType(result.AttachmentDataResponse.MimeType),
                result.AttachmentDataResponse.Name, result.AttachmentDataResponse.Data);
        }

        private string CreateMessageNoteTextForNoAttachmentsDownloaded() {
            return "No Attachments available. Try viewing message on Practice Portal.";
        }
        
        private string CreateMessageNoteTextForNoAttachmentsDownloadedPatientRequired() {
            return "No Attachments available (Patient Required). Try viewing message on Practice Portal.";
        }

        private string CreateMessageNoteTextForAttachmentNotDownloaded(IcGetAttachmentDataResponse result) {
            // A blank service error gives a generic note; otherwise the service's own error text
            // is shown to the user.
            if (string.IsNullOrWhiteSpace(result.AttachmentDataResponse.ErrorMessage)) {
                return "Attachment not available. Try viewing message with attachment on Practice Portal.";
            }

            return result.AttachmentDataResponse.ErrorMessage;
        }

        private bool IsValid(IcGetAttachmentDataResponse result) {
            // A response counts as valid only when it reports success, has a non-blank name and
            // has non-null data; for example, Success true with an empty Name is rejected and
            // logged.
            if (result.AttachmentDataResponse.Success && !string.IsNullOrWhiteSpace(result.AttachmentDataResponse.Name)
                                                      && result.AttachmentDataResponse.Data != null) {
                return true;
            }

            _logger.Instance()
                .ErrorFormat(
                    "Unable to download Attachment {0} from InteliChart for Message {1} for PersonUid {2} Name {3} - {4} - {5}",
                    result.AttachmentId, result.MessageId, result.PersonId,
                    result.AttachmentDataResponse?.Name, result.AttachmentDataResponse?.ErrorMessage, result.ErrorDetails);
            return false;
        }

    }
}
