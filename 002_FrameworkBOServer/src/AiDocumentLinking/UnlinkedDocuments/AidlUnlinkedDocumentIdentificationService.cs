/*
 * Loads an unlinked document's attachment from the database, checks its file type, page count and
 * size, sends it off for identification, and then either creates an attachment approval message or
 * marks the document as failed. IdentifyDocument opens one object context and passes it, together
 * with a single AidlDocumentContext, through every step. Each step records its results, counters
 * and failure reasons on that shared context, and the caller gets the context back. Changes are
 * saved once at the end, except when retrieving the data fails, in which case nothing is saved.
 * Every failure after retrieval ends in DocumentNotIdentified, while success ends in
 * DocumentProcessingSuccess.
 */
using System;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Translator;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using TXTextControl;

namespace FrameworkBO.Server.AiDocumentLinking.UnlinkedDocuments
{
    /// <summary>
    /// The unlinked documents are sent to the Document service
    /// to classify and identify patients the documents may belong to.
    /// </summary>
    public class AidlUnlinkedDocumentIdentificationService : IAidlUnlinkedDocumentIdentificationService
    {
        private readonly IAidlDocumentMessageService _aidlDocumentMessageService;
        private readonly IAidlAttachmentApprovalService _attachmentApprovalService;
        private readonly IAidlUnlinkedDocumentService _unlinkedDocumentService;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IDocumentValidationService _documentValidationService;
        /// <summary>
        /// Used only after a successful attachment approval message, and only when the config's
        /// LinkOrders flag is set.
        /// </summary>
        public readonly IAidlOrderLinkingService _orderLinkingService;
        private readonly IAiDocumentLinkingLogger _logger;

        public AidlUnlinkedDocumentIdentificationService(
            IAidlDocumentMessageService aidlDocumentMessageService,
            IAidlAttachmentApprovalService attachmentApprovalService,
            IAidlUnlinkedDocumentService unlinkedDocumentService,
            IAppServerDbContext dbContextProvider,
            IDocumentValidationService documentValidationService,
            IAidlOrderLinkingService orderLinkingService,
            IAiDocumentLinkingLogger logger)
        {
            _aidlDocumentMessageService = aidlDocumentMessageService;
            _attachmentApprovalService = attachmentApprovalService;
            _unlinkedDocumentService = unlinkedDocumentService;
            _dbContextProvider = dbContextProvider;
            _documentValidationService = documentValidationService;
            _orderLinkingService = orderLinkingService;
            _logger = logger;
        }

        /// <summary>
        /// The unlinked document is sent to the Document service
        /// </summary>
        public AidlDocumentContext IdentifyDocument(UnlinkedDocumentsDto unlinkedDocumentDto, AidlConfigDto configDto)
        {
            // The context is disposed when the using block ends, so every SaveChanges and early
            // return happens inside it.
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("DocumentIdentificationService", null))
            {
                var documentContext = InitializeDocumentContext(unlinkedDocumentDto);

                // On a retrieval failure this returns without SaveChanges, and
                // DocumentNotIdentified is not called, so the document is not reported as failed.
                if (!TryGetDocumentData(objectContext, documentContext))
                {
                    return documentContext;
                }

                if (!ValidateDocument(objectContext, documentContext, configDto))
                {
                    // The validation handlers have already reported the failure through
                    // DocumentNotIdentified on this context, so saving here persists that failed
                    // status.
                    objectContext.SaveChanges();
                    return documentContext;
                }

                ProcessDocument(objectContext, documentContext, configDto);
                objectContext.SaveChanges();

                return documentContext;
            }
        }

        private AidlDocumentContext InitializeDocumentContext(UnlinkedDocumentsDto unlinkedDocumentDto)
        {
            var documentContext = new AidlDocumentContext();
            documentContext.SetUnlinkedDocument(unlinkedDocumentDto);
            return documentContext;
        }

        private bool TryGetDocumentData(ObjectContext objectContext, AidlDocumentContext documentContext)
        {
            if (!GetDocumentData(objectContext, documentContext))
            {
                // GetDocumentData has already set its own, more specific reason before this
                // general one is set.
                documentContext.SetFailureReason("Failed to retrieve document data.", AidlSendResponseResultType.Failure);
                return false;
            }
            return true;
        }

        private bool ValidateDocument(ObjectContext objectContext, AidlDocumentContext documentContext, AidlConfigDto configDto)
        {
            // The checks run in order and the first one that fails decides the outcome; the out
            // values for page count and size feed the handlers' messages.
            if (!_documentValidationService.IsMimeTypeSupported(documentContext.DocumentData?.MimeType))
            {
                HandleUnsupportedMimeType(objectContext, documentContext);
                return false;
            }

            if (!_documentValidationService.ValidatePageCount(configDto, documentContext.DocumentData, out int pageCount))
            {
                HandleTooManyPages(objectContext, documentContext, pageCount);
                return false;
            }

            if (!_documentValidationService.ValidateAttachmentSize(configDto, documentContext.DocumentData, out int sizeInBytes))
            {
                HandleAttachmentTooLarge(objectContext, documentContext, sizeInBytes);
                return false;
            }

            return true;
        }

        private void ProcessDocument(ObjectContext objectContext, AidlDocumentContext documentContext, AidlConfigDto configDto)
        {
            SendDocumentToIdentify(objectContext, documentContext, configDto);
        }

        private void HandleUnsupportedMimeType(ObjectContext objectContext, AidlDocumentContext documentContext)
        {
            // RawReturn is set before RequestError so that, if no failure reason exists yet,
            // RequestError copies this text into FailureReason.
            documentContext.RawReturn = $"Received attachment file type not supported: FileName: {documentContext.DocumentData?.FileName} MimeType: {documentContext.DocumentData?.MimeType}";
            RequestError(documentContext);
            DocumentNotIdentified(objectContext, documentContext);
        }

        private void HandleTooManyPages(ObjectContext objectContext, AidlDocumentContext documentContext, int pageCount)
        {
            documentContext.RawReturn = $@"Received attachment contains too many pages: pageCount: {pageCount}";
            RequestError(documentContext);
            DocumentNotIdentified(objectContext, documentContext);
        }

        private void HandleAttachmentTooLarge(ObjectContext objectContext, AidlDocumentContext documentContext, int sizeInBytes)
        {
            documentContext.RawReturn = $@"Received attachment is Too Large: Size in Bytes: {sizeInBytes}";
            RequestError(documentContext);
            DocumentNotIdentified(objectContext, documentContext);
        }

        private bool GetDocumentData(ObjectContext objectContext, AidlDocumentContext documentContext)
        {
            // An empty GUID for either id is rejected before any database query runs.
            if (documentContext.UnlinkedDocument.DocumentId == Guid.Empty
                || documentContext.AttachmentUid == Guid.Empty)
            {
                documentContext.SetFailureReason("Document Id missing", AidlSendResponseResultType.Failure);
                return false;
            }

            // Looks up the stored attachment by its AttachmentUid; a missing row yields null,
            // which the next check handles.
            var attachment = objectContext.GetObject<RawAttachment>(
                new FetchSpecification<RawAttachment>
                {
                    Qualifier = Qualifier.Format("AttachmentUid = {0}", documentContext.AttachmentUid)
                });
            // A missing attachment, null content and zero-length content are all treated as "not
            // found".
            if (attachment?.AttachmentContent == null
                || attachment.AttachmentContent.Length == 0)
            {
                documentContext.SetFailureReason("Document not found", AidlSendResponseResultType.Failure);
                return false;
            }

            // DocumentData is written without a null check, so the context must already hold an
            // instance when this runs.
            documentContext.DocumentData.Content = attachment.AttachmentContent;
            documentContext.DocumentData.FileName = attachment.Attachment.FileNameWithExtension;
            // The MIME type comes from the file name rather than the bytes, so the PDF page
            // counting below depends on the file extension.
            documentContext.DocumentData.MimeType = MimeTypeMapping.GetMimeTypeFromFileName(attachment.Attachment.FileNameWithExtension);

            // Get the page count for the document
            SetDocumentPageCount(documentContext);

            return true;
        }

        private void SetDocumentPageCount(AidlDocumentContext documentContext)
        {
            // A non-PDF, empty content or any exception leaves Pages at 1, so later page checks
            // and statistics always have a value.
            try
            {
                // Get the page count from the document content
                if (documentContext.DocumentData?.MimeType?.ToLowerInvariant() == "application/pdf" &&
                    documentContext.DocumentData.Content != null &&
                    documentContext.DocumentData.Content.Length > 0)
                {
                    documentContext.DocumentData.Pages = GetPdfPageCount(documentContext.DocumentData.Content);
                }
                else
                {
                    // Default to 1 if we can't determine page count
                    documentContext.DocumentData.Pages = 1;
                }
            }
            catch (System.Exception ex)
            {
                // Only the message is logged; the exception is swallowed so that identification
                // can continue with the default page count.
                _logger.Instance().Error($"Error setting page count for document {documentContext.DocumentData?.FileName}: {ex.Message}");
                // Default to 1 on error
                documentContext.DocumentData.Pages = 1;
            }
        }

        /// <summary>
        /// Returns the page count of the rendered PDF, or 1 for empty input or any failure while
        /// loading.
        /// </summary>
        private int GetPdfPageCount(byte[] pdfContent)
        {
            if (pdfContent == null || pdfContent.Length == 0)
            {
                return 1;
            }

            try
            {
                using (var textControl = new ServerTextControl())
                {
                    // The server control must be created before Load; the using block disposes of
                    // it after the count is read.
                    textControl.Create();

                    // Load the PDF
                    textControl.Load(pdfContent, BinaryStreamType.AdobePDF);

                    // Get the page count
                    int pageCount = textControl.Pages;

                    return pageCount;
                }
            }
            catch (System.Exception ex)
            {
                _logger?.Instance().Error($"Error getting PDF page count: {ex.Message}");

                // Return fallback value on error
                return 1;
            }
        }

        private void SendDocumentToIdentify(ObjectContext objectContext, AidlDocumentContext documentContext, AidlConfigDto configDto)
        {
            // The outcome is read back from the context's SendResult after the call, not from a
            // return value.
            _aidlDocumentMessageService.SendDocument(objectContext, documentContext, configDto);

            if (documentContext.SendResult == AidlSendResponseResultType.Success)
            {
                SuccessSendResult(objectContext, documentContext, configDto);
            }
            else
            {
                RequestError(documentContext);
                DocumentNotIdentified(objectContext, documentContext);
            }
        }

        private void SuccessSendResult(ObjectContext objectContext, AidlDocumentContext documentContext, AidlConfigDto configDto)
        {
            // RawReturn is cut to 2000 characters so that a large response does not flood the log.
            _logger.Instance().Info($"Send Document (SUCCESS) {documentContext.GetLogIdentifier()} UnlinkedDocumentId: {documentContext.UnlinkedDocument.UnlinkedDocumentId} RawReturn: {documentContext.RawReturn?.Truncate(2000)}");

            // The checks below read Summary and CompletionResponse from the context after this
            // translation.
            AidlResponseTranslator.Translate(documentContext);

            // Update token statistics
            documentContext.DocumentStats.TokenStats.CompletionTokens = documentContext.CompletionResponse?.TokenUtilization?.CompletionTokens ?? 0;
            documentContext.DocumentStats.TokenStats.PromptTokens = documentContext.CompletionResponse?.TokenUtilization?.PromptTokens ?? 0;
            documentContext.DocumentStats.TokenStats.TotalTokens = documentContext.CompletionResponse?.TokenUtilization?.TotalTokens ?? 0;
            // The processing time is cast to int, so any fractional part is dropped, and a missing
            // response gives 0.
            documentContext.DocumentStats.ProcessingTime = (int)(documentContext.CompletionResponse?.ProcessingTime ?? 0);

            // Increment page count from document data if available
            documentContext.DocumentStats.PageCount += documentContext.DocumentData?.Pages ?? 1;

            // Continue processing with attachment approval message creation
            if (IsDocumentIdentified(documentContext, configDto.MinimumConfidenceLevel))
            {
                CreateAAMessage(objectContext, configDto, documentContext);
            }
            else
            {
                DocumentNotIdentified(objectContext, documentContext); 
            }
        }

        /// <summary>
        /// Checks run in order and the first failure sets the reason. Only the no-summary and
        /// no-category cases bump counters. A confidence below the minimum sets
        /// ConfidenceLevelTooLow: with a minimum of 80, 79 fails but 80 passes.
        /// </summary>
        private bool IsDocumentIdentified(AidlDocumentContext documentContext, int minimumConfidenceLevel)
        {
            if (documentContext.Summary == null ||
                    documentContext.SendResult == AidlSendResponseResultType.SummaryNotAvailable)
            {
                documentContext.SetFailureReason("Summary not available", AidlSendResponseResultType.Failure);
                documentContext.DocumentStats.NoSummary++;
                return false;
            }

            if (string.IsNullOrWhiteSpace(documentContext.Summary.Category))
            {
                documentContext.SetFailureReason("No Category found in response", AidlSendResponseResultType.Failure);
                documentContext.DocumentStats.NoCategory++;
                return false;
            }

            if (documentContext.Summary.Confidence < minimumConfidenceLevel)
            {
                documentContext.ConfidenceLevelTooLow = true;
                documentContext.SetFailureReason($"ConfidenceLevel below minimal {documentContext.Summary.Confidence} expected {minimumConfidenceLevel}", AidlSendResponseResultType.Failure);
                return false;
            }

            // A null Patients array makes the length comparison false, so only the
            // HasMultiplePatients flag can fail this case.
            if (documentContext.Summary.HasMultiplePatients
                || (documentContext.Summary.Patients?.Length > 1))
            {
                documentContext.SetFailureReason("Multiple patients found", AidlSendResponseResultType.TooManyPatients);
                return false;
            }

            return true;
        }

        private void CreateAAMessage(ObjectContext objectContext, AidlConfigDto configDto, AidlDocumentContext documentContext)
        {
            // Order linking and the success status depend on this result; on failure its
            // validation messages become the failure reason.
            var result = _attachmentApprovalService.CreateAttachmentApprovalMessage(objectContext, configDto, documentContext);

            if (result.IsSuccess)
            {
                _logger.Instance().Info($"Create Attachment Approval Message (SUCCESS) {documentContext.GetLogIdentifier()}");

                // create OL linking, link matching orders
                if (configDto.LinkOrders)
                {
                    // The third argument is passed as null.
                    _orderLinkingService.LinkMatchingOrders(objectContext, documentContext, null);
                }

                // The document is marked successful only after the approval message and any order
                // linking have run.
                _unlinkedDocumentService.DocumentProcessingSuccess(objectContext, documentContext.UnlinkedDocument.DocumentId);
                return;
            }

            // The validation error messages are prefixed with the method name so that the failure
            // source shows in FailureReason.
            documentContext.SetFailureReason("CreateAAMessage: " + result.GetValidationResultErrorMessages(), AidlSendResponseResultType.Failure);

            _logger.Instance().Info($"Create Attachment Approval Message (FAILURE)) {documentContext.GetLogIdentifier()} Reason: {documentContext.FailureReason}");

            DocumentNotIdentified(objectContext, documentContext);
        }

        private void DocumentNotIdentified(ObjectContext objectContext, AidlDocumentContext documentContext)
        {
            // LinkingFailed lets the caller of IdentifyDocument see the failure on the returned
            // context.
            documentContext.LinkingFailed = true;

            _unlinkedDocumentService.DocumentProcessingFailed(objectContext, documentContext.UnlinkedDocument.DocumentId);
        }

        private void RequestError(AidlDocumentContext documentContext)
        {
            // A document with no data or no content is logged with length 0.
            int documentLength = documentContext.DocumentData?.Content?.Length ?? 0;

            // If no specific failure reason has been set, but we have raw return data, use that for the failure reason
            if (string.IsNullOrWhiteSpace(documentContext.FailureReason) &&
               !string.IsNullOrWhiteSpace(documentContext.RawReturn))
            {
                documentContext.SetFailureReason(documentContext.RawReturn, AidlSendResponseResultType.Failure);
            }

            // The HTTP status, send result, failure reason, file details and a truncated RawReturn
            // are logged together as one error line.
            _logger.Instance().Error($"Send Document (ERROR) {documentContext.GetLogIdentifier()} UnlinkedDocumentId: {documentContext.UnlinkedDocument.UnlinkedDocumentId} HttpStatusCode {documentContext.StatusCode} SendResult {documentContext.SendResult} FailureStatus: {documentContext.FailureReason} Document Name: {documentContext.DocumentData?.FileName} Document Type: {documentContext.DocumentData?.MimeType} Document Length: {documentLength} RawReturn: {documentContext.RawReturn?.Truncate(2000)}");
        }
    }
}
