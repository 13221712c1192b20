/*
 * Downloads one message attachment as binary content over REST and pairs it with a file name and
 * MIME type. DownloadAttachmentAsync builds a GET request from the attachment's message and
 * attachment ids and the configured credentials. It sends the request through the injected message
 * service. It returns both the document data and the request context, so callers can check how the
 * send went.
 */
using System.Threading.Tasks;
using FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.AiDocumentLinking.Kno2Client
{
    public class AidlKno2AttachmentClient : IAidlKno2AttachmentClient
    {
        private readonly IAidlKno2MessageService _aidlKno2MessageService;
        private readonly IAiDocumentLinkingLogger _logger;

        public AidlKno2AttachmentClient(IAidlKno2MessageService aidlKno2MessageService, IAiDocumentLinkingLogger logger)
        {
            _aidlKno2MessageService = aidlKno2MessageService;
            _logger = logger;
        }
        /// <summary>
        /// The context is returned on both outcomes. After a failed send, the document data is a
        /// fresh AidlDocumentData with none of the attachment's fields copied into it.
        /// </summary>
        public async Task<(AidlDocumentData documentData, AidlKno2Context kno2Context)> DownloadAttachmentAsync(Kno2Attachment attachment, AidlKno2ConfigDto configDto)
        {
            var kn02Context = AidlKno2Context.Create();

            // This flag is set before the send, which is the call that uses the context. On
            // success, the content comes from rawBinaryReturnData.
            kn02Context.IsResponseBinaryContent = true;
            kn02Context.RequestConfiguration = GetRequestConfiguration(attachment, configDto);

            if (await _aidlKno2MessageService.SendMessageAsync(kn02Context, configDto) !=
                AidlSendResponseResultType.Success)
            {
                return (new AidlDocumentData(), kn02Context);
            }

            return (new AidlDocumentData
            {
                FileName = attachment.FileName,
                MimeType = GetMimeType(attachment),
                Content = kn02Context.rawBinaryReturnData
            }, kn02Context);
        }

        /// <summary>
        /// A whitespace-only MIME type counts as absent, so "  " on a file named "scan.pdf" falls
        /// through to the lookup by file name.
        /// </summary>
        private string GetMimeType(Kno2Attachment attachment)
        {
            if (!string.IsNullOrWhiteSpace(attachment.MimeType))
            {
                return attachment.MimeType;
            }

            return MimeTypeMapping.GetMimeTypeFromFileName(attachment.FileName);
        }

        private RestRequestConfiguration GetRequestConfiguration(Kno2Attachment attachment, AidlKno2ConfigDto configDto)
        {
            // The AppId header carries the credential id and Accept asks for PDF. The URL is the
            // configured base URL plus the relative path built below.
            var requestConfiguration =  new RestRequestConfiguration.Builder()
                .WithMessageName("GetAttachment")
                .WithBaseUrl(configDto.Credentials.BaseUrl)
                .WithUrlResourceIdentifier(CreateUrlResourceIdentifier(attachment))
                .WithHttpMethod(RestRequestConfiguration.HttpRequestMethod.GET)
                .WithRequestHeader("AppId", configDto.Credentials.AppId)
                .WithRequestHeader("Accept", "application/pdf")
                .Build();
            
            return requestConfiguration;
        }

        private string CreateUrlResourceIdentifier(Kno2Attachment attachment)
        {
            // For MessageId "m1" and Id "a1" this yields "api/messages/m1/attachments/a1"; neither
            // id is escaped.
            return "api/messages/" + attachment.MessageId + "/attachments/" + attachment.Id;
        }
    }
}
