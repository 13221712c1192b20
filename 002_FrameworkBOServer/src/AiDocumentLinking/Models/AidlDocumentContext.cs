/*
 * Carries one document through the linking pipeline: what the document is, the outcome of sending
 * it, token usage, summary and failure state. Two setters pick the document kind,
 * SetUnlinkedDocument or SetDocumentData, and GetLogIdentifier reads that kind back for logging.
 * DocumentType, FailureReason, SendResult and StatusCode change only through the Set methods,
 * while the nested DTOs start as empty instances so readers of a new context need no null checks.
 */
using FrameworkBO.Server.AiDocumentLinking.Models.PFS;
using System;
using System.Net;

namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    public class AidlDocumentContext
    {
        public AidlDocumentContext()
        {
        }

        public DocumentLinkingDocumentType DocumentType { get; private set; }
        public UnlinkedDocumentsDto UnlinkedDocument { get; private set; } = new UnlinkedDocumentsDto();
        public Guid AttachmentUid { get; set; }

        public bool LinkingFailed { get; set; }
        public bool ConfidenceLevelTooLow { get; set; }
        public string FailureReason { get; private set; }

        public AidlSendResponseResultType SendResult { get; private set; }
        /// <summary>
        /// Stays null until SetStatusCode runs, so null means no HTTP status was recorded.
        /// </summary>
        public HttpStatusCode? StatusCode { get; private set; }
        public AidMessageMetaData MessageAAMetaData { get; set; } = new AidMessageMetaData();
        public DateTime? SentDateTime { get; set; }
        public DateTime? RepliedDateTime { get; set; }
        public AidlDocumentData DocumentData { get; set; } = new AidlDocumentData();
        public AidlAccessTokenDto AccessToken { get; set; } = new AidlAccessTokenDto();
        public CompletionResponseDto CompletionResponse { get; set; } = new CompletionResponseDto();
        public AidlDocumentSummaryDto Summary { get; set; } = new AidlDocumentSummaryDto();
        public AidlDocumentStatsDto DocumentStats { get; set; } = new AidlDocumentStatsDto();
        public string RawReturn { get; set; }
        public Guid MatchedAttachmentTypeUid { get; set; }

        public void SetSendResult(AidlSendResponseResultType sendResult)
        {
            SendResult = sendResult;
        }

        public void SetStatusCode(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        /// <summary>
        /// Appends rather than replaces: "timeout" then "retry failed" yields "timeout retry
        /// failed". Each call also overwrites SendResult, which defaults to Failure.
        /// </summary>
        public void SetFailureReason(string reason, AidlSendResponseResultType sendResult = AidlSendResponseResultType.Failure)
        {
            if (FailureReason == null)
            {
                FailureReason = reason;
            }
            else
            {
                FailureReason += " " + reason;
            }

            SetSendResult(sendResult);
        }

        public void SetUnlinkedDocument(UnlinkedDocumentsDto unlinkedDocument)
        {
            // The throw expression runs before any assignment, so on null none of the three
            // properties change and UnlinkedDocument can never become null.
            UnlinkedDocument = unlinkedDocument ?? throw new ArgumentNullException("unlinkedDocument", "SetUnlinkedDocument requires UnlinkedDocument");
            DocumentType = DocumentLinkingDocumentType.UnlinkedDocument;
            AttachmentUid = unlinkedDocument.DocumentId;
        }

        /// <summary>
        /// Marks the context as a Kno2 document; unlike SetUnlinkedDocument it leaves AttachmentUid
        /// untouched. Null throws before anything changes.
        /// </summary>
        public void SetDocumentData(AidlDocumentData documentData)
        {
            DocumentData = documentData ?? throw new ArgumentNullException("documentData", "SetDocumentData requires document data");
            DocumentType = DocumentLinkingDocumentType.Kno2Document;
        }

        /// <summary>
        /// Before either setter runs, DocumentType holds the enum's default value; that and any
        /// value not listed here fall to the None text.
        /// </summary>
        public string GetLogIdentifier()
        {
            switch (DocumentType)
            {
                case DocumentLinkingDocumentType.UnlinkedDocument:
                    return $"Document Id {UnlinkedDocument.DocumentId}";
                case DocumentLinkingDocumentType.Kno2Document:
                    return "Document Id Kno2";

                case DocumentLinkingDocumentType.None:
                default:
                    return "Document Type None";
            }
        }
    }
}
