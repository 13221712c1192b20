/*
 * Defines the channels a document can be sent through and the contracts of the sending pipeline. A
 * recipient factory builds an ISendDocumentRecipient from setup data, and the recipient reports
 * which SendType values it supports and which one is its default. The model validator lists
 * missing required data and can set a default send type on the send data. The repository turns
 * attachment-group ids into sendable attachments, the patient-summary service builds summaries
 * from those attachments, and each ISendDocumentAction, tagged by its SendType, performs the send
 * over the attachments, summaries and send data.
 */
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using System.Collections.Generic;
using Neo.Core;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;
using System;
using cyviRix.FrameworkBO.Services.SecureEmail;

namespace cyviRix.FrameworkBO.Services.SendDocuments.Models
{
	public enum SendType
	{
		None = 0,
		DirectCommunicationEmail = 1,
		Fax = 2,
		Print = 3,
		SaveToFile = 4,

		/// <summary>
		/// DefaultPreference and SecureMail are numbered 100 and 101, outside the 0 to 4 run of the
		/// other channels, so a numeric check such as value &lt;= SaveToFile leaves them out.
		/// </summary>
		DefaultPreference = 100,
		SecureMail = 101
	}
}

namespace cyviRix.FrameworkBO.Services.SendDocuments.Interfaces
{
	public interface IDirectMessageSender
	{
		CommandResult Send(ObjectContext objectContext, SendDocumentSendData dmsd, byte[] bytes, Guid patientUid, Guid recordDisclosureAuditUid, bool isStructuredDocument, Guid attachmentUid, string fileNameWithExtension);
	}

	public interface ISecureEmailSender
	{
		void Send(ObjectContext objectContext, SendDocumentSendData sendData, Dictionary<string, byte[]> attachments, ProtectedTrustCredentials credentials);
	}

	public interface ISendDocumentAction
	{
		/// <summary>
		/// The summaries argument has the type that CreateSummaries returns for a list of
		/// attachments, which ties Perform to the summary service's output.
		/// </summary>
		CommandResult Perform(ObjectContext objectContext, IList<SendDocumentSendableAttachment> sal, SendDocumentSendData sendData, SendDocumentPatientSummaries patientSummaries);
		SendType Type { get; }
	}

	public interface ISendDocumentAddressValidator
	{
		bool IsValidEmailSyntaxOrNullOrEmpty(string emailAddress);
		bool ValidateDirectMessageAddressSyntax(string directAddress);
	}

	public interface ISendDocumentDisclosureAudit
	{
		void CreateAudits(ObjectContext objectContext, SendDocumentSendableAttachment sendableAttachment, SendDocumentSendData dmsd, SendDocumentPatientSummary summary);
	}

	public interface ISendDocumentPatientSummaryService
	{
		SendDocumentPatientSummaries CreateSummaries(ObjectContext objectContext, IList<SendDocumentSendableAttachment> sendableAttachments);
		/// <summary>
		/// GetSummary picks one patient's entry by uid out of a SendDocumentPatientSummaries value,
		/// the shape CreateSummaries returns.
		/// </summary>
		SendDocumentPatientSummary GetSummary(Guid patientUid, SendDocumentPatientSummaries patientSummaries);
	}

	public interface ISendDocumentRecipient
	{
		bool IsCreated { get; set; }
		bool IsDirectMessagingAvailable { get; set; }
		bool IsFaxAvailable { get; set; }

		RecipientArguments RecipientDetails { get; set; }
		DirectAddressToArguments ToAddress { get; set; }
		FaxArguments Fax { get; set; }
		SecureMessageArguments SecureMessage { get; set; }

		void CreateRecipient(ObjectContext objectContext, SendDocumentSetupData setupData);
		IEnumerable<SendType> SupportedSendTypes();
        SendType DefaultSendType();
	}

	public interface ISendDocumentRecipientFactory
	{
		ISendDocumentRecipient CreateRecipient(ObjectContext objectContext, SendDocumentSetupData setupDat);
	}

	public interface ISendDocumentRepository
	{
		Attachment FindAttachment(ObjectContext context, Guid attachmentUid);
		Person FindPerson(ObjectContext context, Guid patientUid);
		/// <summary>
		/// auditType defaults to "printrpt" when a caller omits it.
		/// </summary>
		void WriteAuditTrail(ObjectContext objectContext, SendDocumentSendableAttachment sendableAttachment, Guid disclosedByUid, string documentName, string auditType = "printrpt");

		byte[] GetAttachmentContents(Attachment attachment);
		IList<SendDocumentSendableAttachment> CreateSendableAttachmentsFromRelAttachmentGroup(ObjectContext objectContext, IEnumerable<Guid> relAttachmentGroups);
	}

	public interface ISendDocumentsModelValidator
	{
		IList<string> RequiredDataMissing(SendDocumentSendData sendData, bool requiresDisclosure);
		void SetDefaultSendTypeFromDataGiven(ObjectContext objectContext, SendDocumentSendData sendData);
	}
}
