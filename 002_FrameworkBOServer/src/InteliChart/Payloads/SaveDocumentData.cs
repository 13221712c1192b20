/*
 * Answers a document-data request by loading one attachment and packaging its bytes with a MIME
 * type. CreatePayload reads the vendor document id from JSON parameters and looks up the
 * RawAttachment with that AttachmentUid. It then picks the content from the first source that
 * applies: the image merged with its ink layer, a linked graphic note, a file on disk when the
 * recorded size is zero, or the stored attachment content. An empty id or a missing attachment
 * marks the context locally rejected with no payload.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using cyviRix.Prm.BusinessObject;
using Neo.Core;


using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Util.AttachmentHelper;
using Newtonsoft.Json;
using cyviRix.Framework.Util;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveDocumentData : IcRequestProcessorBase, IInteliChartRequestProcessor, IServiceInstanceWithInstanceId
    {
        private readonly IAppServerDbContext DbContextProvider;

        public SaveDocumentData(IAppServerDbContext dbContextProvider, IInteliChartWebClient inteliChartWebClient, IInteliChartLogger logger, IIcReviewDateService reviewDateService) : base(inteliChartWebClient, logger, reviewDateService)
        {
            DbContextProvider = dbContextProvider;
        }

        public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters)
        {
            // The parameters string is JSON holding VendorDocumentId. The id becomes the
            // MessageObjectId before any validation, so rejected contexts carry it too.
            var dto = JsonConvert.DeserializeObject<SaveDocumentCreatePayloadParameters>(parameters);

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = dto.VendorDocumentId,
                DiagnosticMessage = CreateDiagnosticMessage(dto.VendorDocumentId)
            };
            using (ObjectContext objectContext = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation("CreatePayload")))
            {
                // An empty GUID cannot match an attachment, so it is rejected as not found without
                // running the query.
                if (dto.VendorDocumentId == Guid.Empty)
                {
                    payloadContext.SetLocalRejected("Document not found");
                    return payloadContext;
                }
                var fetchSpecification = new FetchSpecification<RawAttachment>
                {
                    Qualifier = Qualifier.Format("AttachmentUid = {0}", dto.VendorDocumentId)
                };
                var attachment = objectContext.GetObject(fetchSpecification);
                if (attachment == null)
                {
                    payloadContext.SetLocalRejected("Document not found");
                    return payloadContext;
                }
                byte[] attachmentContent;

                // Ink takes priority over every other content source, and the merged image is
                // re-encoded as JPEG whatever the original format was.
                if (attachment.InkImage != null && attachment.InkImage.Length > 0)
                {
                    try
                    {
                        var combineImageAndInk = new CombineImageAndInk();
                        Image combinedImage = combineImageAndInk.Combine(attachment.Attachment, override_ink_width_to_relate_with_original_image: 0);

                        using (var ms = new MemoryStream())
                        {
                            combinedImage.Save(ms, ImageFormat.Jpeg);
                            attachmentContent = ms.ToArray();
                        }
                    }
                    catch (Exception ex)
                    {
                        // If merging fails, the stored content is sent instead of failing the
                        // request, so the document goes out without its ink.
                        Logger.Instance().Error("Failed to combine image and ink: " + ex.Message);
                        attachmentContent = attachment.AttachmentContent;
                    }
                }
                else if (attachment.Attachment.GraphicNoteUid != Guid.Empty && attachment.Attachment.GraphicNote?.AttachmentContent != null)
                {
                    // Used only when the attachment links a graphic note with a non-empty
                    // GraphicNoteUid and loaded content; the note's bytes replace the attachment's
                    // own.
                    attachmentContent = attachment.Attachment.GraphicNote.AttachmentContent;
                }
                else if (attachment.Attachment.AttachmentContentSizeNull.HasValue && attachment.Attachment.AttachmentContentSize == 0
                    && !string.IsNullOrEmpty(attachment.Attachment.FilePath))
                {
                    // Reached when a size value is recorded, equals zero and a file path exists.
                    // The content is then read from that file into one array sized from the stream
                    // length.
                    using (var sourceStream = new FileStream(attachment.Attachment.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        byte[] source = new byte[sourceStream.Length];
                        sourceStream.Read(source, 0, (int)sourceStream.Length);
                        attachmentContent = source;
                    }
                }
                else
                {
                    attachmentContent = attachment.AttachmentContent;
                }
                // MimeType is derived from the attachment's file name alone, not from which
                // content source was chosen above.
                var saveDocumentDataDto = new SaveDocumentDataDto
                {
                    VendorDocumentId = dto.VendorDocumentId.ToString(),
                    Data = attachmentContent,
                    MimeType = MimeTypeMapping.GetMimeTypeFromFileName(attachment.Attachment.FileName),
                };
                
                payloadContext.Payload = saveDocumentDataDto;
                return payloadContext;
            }
        }

        private static string CreateDiagnosticMessage(Guid messageObjectId)
        {
            return $"MessageObjectId({messageObjectId}), SaveDocumentData";
        }
    }
}
