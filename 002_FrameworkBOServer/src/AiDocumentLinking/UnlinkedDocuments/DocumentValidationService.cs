/*
 * Checks whether a document can be sent for AI linking by MIME type, page count and size. The page
 * counter decides MIME support and counts pages, while the configured limits bound the page count
 * and byte size.
 */
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.FrameworkBO.Util;


namespace FrameworkBO.Server.AiDocumentLinking.UnlinkedDocuments
{
    public class DocumentValidationService : IDocumentValidationService
    {
        private readonly IDocumentPageCounter _documentPageCounter;

        public DocumentValidationService(IDocumentPageCounter documentPageCounter)
        {
            _documentPageCounter = documentPageCounter;
        }

        public bool IsMimeTypeSupported(string mimeType)
        {
            return _documentPageCounter.IsSupported(mimeType);
        }

        public bool ValidatePageCount(AidlConfigDto configDto, AidlDocumentData documentData, out int pageCount)
        {
            pageCount = _documentPageCounter.GetPageCount(documentData.Content, documentData.MimeType, true);

            // Valid only from 1 to MaxPagesPerDocument inclusive; with a limit of 10, documents of
            // 0 and 11 pages fail and one of 10 passes.
            return pageCount >= 1 && pageCount <= configDto.MaxPagesPerDocument;
        }

        public bool ValidateAttachmentSize(AidlConfigDto configDto, AidlDocumentData documentData, out int sizeInBytes)
        {
            // Missing content counts as 0 bytes and passes any non-negative limit.
            sizeInBytes = documentData.Content?.Length ?? 0;
            return sizeInBytes <= configDto.MaxDocumentSizeInBytes;
        }
    }
}
