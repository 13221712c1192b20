/*
 * Acts as a front for document generation: it reads template and root uids from a details object
 * and delegates to the template generator. HTML goes through one of two generator calls, depending
 * on whether instance uids are present. Text uses the text template id and PDF uses the rtf one.
 * Each method turns a missing result into NotificationServiceException, so callers get either
 * content or an exception.
 */
namespace cyviRix.FrameworkBO.Services.DocumentGeneration
{
    using Framework.Exceptions;
    using global::FrameworkBO.FormattingTemplates;
    using FrameworkBO.Services.DocumentGeneration.Interfaces;
    using FrameworkBO.Services.DocumentGeneration.Models;

    public class DocumentGenerationService : IDocumentGenerationService
    {
        /// <summary>
        /// The injected generator; this service holds no other state.
        /// </summary>
        private readonly IGenerateDocumentsFromTemplate generateDocumentsFromTemplate;

        public DocumentGenerationService(IGenerateDocumentsFromTemplate generateDocumentsFromTemplate)
        {
            this.generateDocumentsFromTemplate = generateDocumentsFromTemplate;
        }

        /// <summary>
        /// With no instance uids the generator resolves everything from the root object; with any,
        /// the explicit list is passed on. Both branches use the rtf template id.
        /// </summary>
        public string GenerateAsHtmlContent(DocumentGenerationDetailsDto documentGenerationDetailsDto)
        {
            if (!documentGenerationDetailsDto.AnyInstanceUidsSpecified())
            {
                return GenerateContentUsingOldServices(documentGenerationDetailsDto);
            }
            return GenerateContentUsingNewServices(documentGenerationDetailsDto);
        }

        public string GenerateAsTextContent(DocumentGenerationDetailsDto documentGenerationDetailsDto)
        {
            // Only the text method reads TextFormattingTemplateId; the other two read
            // RtfFormattingTemplateId.
            string htmlContent = generateDocumentsFromTemplate.GenerateAsTextUsingTemplateInterpreter(
                    documentGenerationDetailsDto.TextFormattingTemplateId.RootObjectUid,
                    documentGenerationDetailsDto.TextFormattingTemplateId.FormattingTemplateUid);

            // Null and empty strings both count as failure here, though the generator itself only
            // logs them.
            if (string.IsNullOrEmpty(htmlContent))
            {
                throw new NotificationServiceException($@"Unable to generate Text document using FormatingTemplateUid {
                        documentGenerationDetailsDto.TextFormattingTemplateId.FormattingTemplateUid
                    }");
            }

            return htmlContent;
        }

        public byte[] GenerateAsPdfContent(DocumentGenerationDetailsDto documentGenerationDetailsDto,
            TemplateInterpreter.DocumentSaveSettings documentSettings)
        {
            // No parameter collection is forwarded, so the generator's optional parameters stay
            // null.
            byte[] pdfContent =
                generateDocumentsFromTemplate.GenerateAsPdfUsingTemplateInterpreter(
                    documentGenerationDetailsDto.RtfFormattingTemplateId.RootObjectUid,
                    documentGenerationDetailsDto.RtfFormattingTemplateId.FormattingTemplateUid,
                    documentSettings);

            // Only null is rejected; an empty byte array is returned to the caller as is.
            if (pdfContent == null)
            {
                throw new NotificationServiceException($@"Unable to generate PDF document using FormatingTemplateUid {
                    documentGenerationDetailsDto.RtfFormattingTemplateId.FormattingTemplateUid
                }");
            }

            return pdfContent;
        }

        /// <summary>
        /// Backs GenerateAsHtmlContent when no instance uids are specified.
        /// </summary>
        private string GenerateContentUsingOldServices(DocumentGenerationDetailsDto documentGenerationDetailsDto)
        {
            string htmlContent = generateDocumentsFromTemplate.GenerateAsHtmlUsingTemplateInterpreter(
                documentGenerationDetailsDto.RtfFormattingTemplateId.RootObjectUid,
                documentGenerationDetailsDto.RtfFormattingTemplateId.FormattingTemplateUid);

            if (string.IsNullOrEmpty(htmlContent))
            {
                throw new NotificationServiceException($@"Unable to generate HTML document using FormatingTemplateUid {
                        documentGenerationDetailsDto.RtfFormattingTemplateId.FormattingTemplateUid
                    }");
            }

            return htmlContent;
        }

        /// <summary>
        /// Passes InstanceUidsForFormattingInterpreter straight on; the generator throws
        /// ArgumentNullException if it is null.
        /// </summary>
        private string GenerateContentUsingNewServices(DocumentGenerationDetailsDto documentGenerationDetailsDto)
        {
            string htmlContent =
                generateDocumentsFromTemplate.GenerateAsHtmlUsingTemplateInterpreterWithInstanceUids(
                    documentGenerationDetailsDto.RtfFormattingTemplateId.RootObjectUid,
                    documentGenerationDetailsDto.RtfFormattingTemplateId.FormattingTemplateUid,
                    documentGenerationDetailsDto.InstanceUidsForFormattingInterpreter);

            if (string.IsNullOrEmpty(htmlContent))
            {
                throw new NotificationServiceException(
                    $@"Unable to generate HTML document using FormatingTemplateUid {documentGenerationDetailsDto
                        .RtfFormattingTemplateId.FormattingTemplateUid}");
            }
            return htmlContent;
        }
    }
}
