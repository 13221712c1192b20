using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using Newtonsoft.Json;
using AidlConstants = FrameworkBO.Server.AiDocumentLinking;

namespace FrameworkBO.Server.AiDocumentLinking.Models
{
	/// <summary>
	/// Values 101 and above are specific failure reasons rather than generic outcomes. The numbers
	/// are fixed, so do not renumber them.
	/// </summary>
	public enum AidlSendResponseResultType
	{
		None = 0,
		NotSent = None,
		Success = 1,
		Failure = 2,
		NotAuthorized = 101,
		Cancelled = 102,
		TooManyPatients = 103,
		SummaryNotAvailable = 104,
		InvalidPrompt = 1000,
	}

	/// <summary>
	/// 0 means no error and 100 is a catch-all for unknown errors. New codes should go in the gap
	/// between them.
	/// </summary>
	public enum Kno2MessageErrorEnum
	{
		/// <summary>
		/// Everything is good
		/// </summary>
		NoError = 0,
		/// <summary>
		/// No error; the same value as NoError.
		/// </summary>
		None = NoError,
		/// <summary>
		/// AIDL API Aattachment Request rejected rejected + no attachments
		/// </summary>
		NoAttachments = 1,
		/// <summary>
		/// AIDL API Aattachment Request rejected rejected + to many attachments
		/// </summary>
		TooManyAttachments = 2,
		/// <summary>
		/// AIDL API patient not found Patient mismatch
		/// </summary>
		PatientNotFound = 3,
		/// <summary>
		/// AIDL API recipient not found
		/// </summary>
		RecipientNotFound = 4,
		/// <summary>
		/// AIDL API Aattachment Request rejected rejected + no attachments
		/// </summary>
		AttachmentNotValid = 5,
		/// <summary>
		/// AIDL API Aattachment Request rejected rejected + other
		/// </summary>
		AttachmentNotPdf = 6,
		/// <summary>
		/// AIDL API Attempted to download attachment 3 times, skiping message.  This should skip the attachment.  Mark the message and attachment as defective
		/// </summary>
		AttachmentRequiresRetry = 7,
		/// <summary>
		/// AIDL API Message failed to create
		/// </summary>
		MessageFailedToCreate = 8,
		/// <summary>
		/// AIDL API Document Processing Error
		/// </summary>
		DocumentProcessingError = 9,

		/// <summary>
		/// AIDL API Too many page count
		/// </summary>
		TooManyPages = 10,

		/// <summary>
		/// AIDL API Attachment is too large
		/// </summary>
		AttachmentTooLarge = 11,

		/// <summary>
		/// Used whenever a failure cannot be mapped to a more specific code.
		/// </summary>
		UnknownError = 100,
	}

	/// <summary>
	/// Records where a document came from, so that the right processing path is used for it.
	/// </summary>
	public enum DocumentLinkingDocumentType
	{
		None = 0,
		/// <summary>
		/// The document is from an email message
		/// </summary>
		UnlinkedDocument = 1,
		/// <summary>
		/// The document is from the KNO2 email service
		/// </summary>
		Kno2Document = 2
	}
}
