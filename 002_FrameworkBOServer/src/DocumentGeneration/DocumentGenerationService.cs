/*
 * Turns a DocumentGenerationDetailsDto into HTML, text or PDF content by delegating to the
 * injected IGenerateDocumentsFromTemplate and rejecting empty output. HTML and PDF use the Rtf
 * template id and text uses the Text template id, each supplying a root object Uid and a
 * formatting template Uid. HTML takes the instance-Uid path only when the DTO reports instance
 * Uids. A null or empty string, or a null byte array for PDF, becomes a
 * NotificationServiceException that names the template Uid.
 */
using cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Models;
using cyviRix.Framework.Exceptions;
using static FrameworkBO.FormattingTemplates.TemplateInterpreter;
using FrameworkBO.Server.DocumentGeneration.Interfaces;
using IGenerateDocumentsFromTemplate = FrameworkBO.Server.DocumentGeneration.Interfaces.IGenerateDocumentsFromTemplate;

namespace FrameworkBO.Server.DocumentGeneration
{
    public class DocumentGenerationService : IDocumentGenerationService
    {
        /// <summary>
        /// Does all the rendering, while this class only chooses the template id and checks the
        /// result.
        /// </summary>
        private readonly IGenerateDocumentsFromTemplate generateDocumentsFromTemplate;

        public DocumentGenerationService(
            IGenerateDocumentsFromTemplate generateDocumentsFromTemplate)
        {
            this.generateDocumentsFromTemplate = generateDocumentsFromTemplate;
        }

        #region IDocumentGenerationService Members
        /// <summary>
        /// A DTO for which AnyInstanceUidsSpecified returns false goes to the plain interpreter
        /// call. Otherwise it goes to the variant that also passes
        /// InstanceUidsForFormattingInterpreter.
        /// </summary>
        public string GenerateAsHtmlContent(DocumentGenerationDetailsDto documentGenerationDetailsDto)
        {
            if (!documentGenerationDetailsDto.AnyInstanceUidsSpecified())
            {
                return GenerateHtmlContent(documentGenerationDetailsDto);
            }
            else
            {
                return GenerateAsHtmlContentWithInstanceUids(documentGenerationDetailsDto);
            }
        }

        /// <summary>
        /// Uses TextFormattingTemplateId, not the Rtf id used by the HTML and PDF paths. Exceptions
        /// from the generator pass through unchanged.
        /// </summary>
        public string GenerateAsTextContent(DocumentGenerationDetailsDto documentGenerationDetailsDto)
        {
            var content = generateDocumentsFromTemplate
                    .GenerateAsTextUsingTemplateInterpreter(
                        documentGenerationDetailsDto.TextFormattingTemplateId.RootObjectUid, 
                        documentGenerationDetailsDto.TextFormattingTemplateId.FormattingTemplateUid);

            if (string.IsNullOrEmpty(content))
            {
                throw new
                    NotificationServiceException($"Unable to generate Text document using " +
                                                 $"FormatingTemplateUid {documentGenerationDetailsDto.TextFormattingTemplateId.FormattingTemplateUid}");
            }

            return content;
        }

        /// <summary>
        /// No AOF parameters are forwarded, so the generator's null default applies. Only null is
        /// rejected here, so an empty byte array is returned as it is.
        /// </summary>
        public byte[] GenerateAsPdfContent(
            DocumentGenerationDetailsDto documentGenerationDetailsDto,
            DocumentSaveSettings documentSettings)
        {
            var content = generateDocumentsFromTemplate
                .GenerateAsPdfUsingTemplateInterpreter(
                    documentGenerationDetailsDto.RtfFormattingTemplateId.RootObjectUid, 
                    documentGenerationDetailsDto.RtfFormattingTemplateId.FormattingTemplateUid, 
                    documentSettings);

            if (content == null)
            {
                throw new
                    NotificationServiceException($"Unable to generate PDF document using " +
                                                 $"FormatingTemplateUid {documentGenerationDetailsDto.RtfFormattingTemplateId.FormattingTemplateUid}");
            }

            return content;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Generator exceptions propagate as they are, and only a null or empty string is turned
        /// into an exception here.
        /// </summary>
        private string GenerateHtmlContent(DocumentGenerationDetailsDto documentGenerationDetailsDto)
        {
            var content = generateDocumentsFromTemplate
                .GenerateAsHtmlUsingTemplateInterpreter(documentGenerationDetailsDto.RtfFormattingTemplateId.RootObjectUid, documentGenerationDetailsDto.RtfFormattingTemplateId.FormattingTemplateUid);

            if (string.IsNullOrEmpty(content))
            {
                throw new
                    NotificationServiceException($"Unable to generate HTML document using " +
                                                 $"FormatingTemplateUid {documentGenerationDetailsDto.RtfFormattingTemplateId.FormattingTemplateUid}");
            }

            return content;
        }

        /// <summary>
        /// If InstanceUidsForFormattingInterpreter is null, the generator throws
        /// ArgumentNullException, which is not caught here.
        /// </summary>
        private string GenerateAsHtmlContentWithInstanceUids(DocumentGenerationDetailsDto documentGenerationDetailsDto)
        {
            var content = generateDocumentsFromTemplate
                .GenerateAsHtmlUsingTemplateInterpreterWithInstanceUids(
                    documentGenerationDetailsDto.RtfFormattingTemplateId.RootObjectUid,
                    documentGenerationDetailsDto.RtfFormattingTemplateId.FormattingTemplateUid,
                    documentGenerationDetailsDto.InstanceUidsForFormattingInterpreter);

            if (string.IsNullOrEmpty(content))
            {
                throw new
                    NotificationServiceException($"Unable to generate HTML document using " +
                                                 $"FormatingTemplateUid {documentGenerationDetailsDto.RtfFormattingTemplateId.FormattingTemplateUid}");
            }

            return content;
        }

        #endregion
    }
}
