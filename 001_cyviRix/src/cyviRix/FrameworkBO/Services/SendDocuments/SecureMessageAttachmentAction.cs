/*
 * Sends a batch of attachments as one secure email through the Protected Trust integration
 * partner. Perform loads and checks the partner's credentials, turns each sendable attachment into
 * a named byte array, and passes them all to the secure email sender in one call. Only after that
 * does it mark the attachments as sent, write the disclosure audit and optionally save the
 * context. A problem with the partner, its credentials or an attachment throws
 * SendDocumentOperationAbortedException before anything is sent, and SendDocumentService turns
 * that into a failed result.
 */
namespace cyviRix.FrameworkBO.Services.SendDocuments
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;
    using AppService.Frameworks.Validation;
    using cyviRix.Framework.Exceptions;
    using cyviRix.Framework.Util;
    using cyviRix.FrameworkBO.Interfaces;
    using cyviRix.FrameworkBO.Services.SecureEmail;
    using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
    using cyviRix.FrameworkBO.Services.SendDocuments.Models;
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;

    public class SecureMessageAttachmentAction : SendDocumentActionBase, ISendDocumentAction
    {
        private readonly ISendDocumentRepository sendDocumentRepository;
        private readonly ISecureEmailSender secureEmailSender;

        public SecureMessageAttachmentAction(
            ISendDocumentRepository sendDocumentRepository,
            ISendDocumentPatientSummaryService sendDocumentPatientSummaryService,
            ISendDocumentDisclosureAudit sendDocumentDisclosureAudit,
            ISecureEmailSender secureEmailSender,
            IAttachmentOutputMakeReadyService attachmentOutputMakeReadyService)
            : base(sendDocumentPatientSummaryService, sendDocumentDisclosureAudit, sendDocumentRepository, attachmentOutputMakeReadyService)
        {
            this.sendDocumentRepository = sendDocumentRepository;
            this.secureEmailSender = secureEmailSender;
        }

        public SendType Type => SendType.SecureMail;

        public CommandResult Perform(ObjectContext objectContext, IList<SendDocumentSendableAttachment> sal, SendDocumentSendData sendData, SendDocumentPatientSummaries patientSummaries)
        {
            // Credentials are resolved before attachments are built, so a missing or inactive
            // partner aborts the send without reading any attachment.
            ProtectedTrustCredentials protectedTrustCredentials = GetCredentials(objectContext);
            var attachments = BuildAttachments(objectContext, sendData, sal);
            secureEmailSender.Send(objectContext, sendData, attachments, protectedTrustCredentials);

            // Reached only when Send returns without throwing. Every attachment in the batch is
            // marked sent together, since they all went out in one message.
            foreach (var sendableAttachment in sal)
            {
                sendableAttachment.WasSent = true;
            }

            CreateDisclosureAudit(objectContext, sal, sendData, patientSummaries);

            // When SaveObjectContextOnSuccess is false, the sent flags and the audit changes stay
            // unsaved in the context, and the caller must save them.
            if (sendData.SaveObjectContextOnSuccess)
            {
                objectContext.SaveChanges();
            }

            return CommandResult.Success();
        }

        /// <summary>
        /// The partner's AdditionalOutboundXML holds the credentials as XML, which XmlSerializer
        /// deserializes into ProtectedTrustCredentials. A partner that is not found (the load
        /// suppresses that error, so null arrives here) or that is marked Inactive aborts the send.
        /// </summary>
        private ProtectedTrustCredentials GetCredentials(ObjectContext context)
        {
            ProtectedTrustCredentials protectedTrustCredentials = null;
            var ptPartner = GetProtectedTrustPartner(context);

            if (ptPartner != null && !ptPartner.Inactive)
            {
                var ptCredentialsSerializer = new XmlSerializer(typeof(ProtectedTrustCredentials));

                using (var reader = new StringReader(ptPartner.AdditionalOutboundXML))
                {
                    protectedTrustCredentials = (ProtectedTrustCredentials)ptCredentialsSerializer.Deserialize(reader);
                    this.ValidateCredentials(protectedTrustCredentials);
                }
            }
            else
            {
                throw new SendDocumentOperationAbortedException("Protected Trust Integration Partner is inactive.");
            }

            return protectedTrustCredentials;
        }

        /// <summary>
        /// The checks run in order and the first failure throws, so only one problem is reported at
        /// a time. A null credentials object is caught first, and a value of only whitespace counts
        /// as not set.
        /// </summary>
        private void ValidateCredentials(ProtectedTrustCredentials credentials)
        {
            if (credentials == null)
            {
                throw new SendDocumentOperationAbortedException("No credentials or connection information for Protected Trust Integration Partner.");
            }
            else if (string.IsNullOrWhiteSpace(credentials.Url))
            {
                throw new SendDocumentOperationAbortedException("Protected Trust gateway URL not set.");
            }
            else if (string.IsNullOrWhiteSpace(credentials.Username))
            {
                throw new SendDocumentOperationAbortedException("Protected Trust username not set.");
            }
            else if (string.IsNullOrWhiteSpace(credentials.Password))
            {
                throw new SendDocumentOperationAbortedException("Protected Trust password not set.");
            }
        }

        /// <summary>
        /// Keys are the file names returned by MakeAttachmentReadyToSend, which may differ from the
        /// computed name. Dictionary.Add throws ArgumentException when two attachments end up with
        /// the same name. SendDocumentService reports that exception as a failure, and the whole
        /// batch stops before sending.
        /// </summary>
        private Dictionary<string, byte[]> BuildAttachments(ObjectContext objectContext, SendDocumentSendData sendData, IList<SendDocumentSendableAttachment> sal)
        {
            var attachments = new Dictionary<string, byte[]>();

            foreach (var sendableAttachment in sal)
            {
                var fileName = GetFileNameWithExtension(sendableAttachment);
                ValidateSendIsOk(sendableAttachment, fileName);
                var attachment = sendDocumentRepository.FindAttachment(objectContext, sendableAttachment.AttachmentUid);

                if (attachment == null)
                {
                    throw new SendDocumentOperationAbortedException(string.Format("SendDocument Unable to access find attachment: {0}", sendableAttachment.AttachmentUid));
                }

                (byte[] readyFileContents, string fileNameWithExtensionReady) = MakeAttachmentReadyToSend(objectContext, sendableAttachment, sendData, attachment, fileName);
                attachments.Add(fileNameWithExtensionReady, readyFileContents);
            }

            return attachments;
        }

        /// <summary>
        /// Invalid file-name characters become '_', and the extension is appended if it is missing.
        /// A generated name with the prefix Attachment_ is used only when that leaves an empty name
        /// and an extension is known. With no extension, the empty result is returned as it is.
        /// </summary>
        private static string GetFileNameWithExtension(SendDocumentSendableAttachment sendableAttachment)
        {
            var sanitizedFileName = FileNameHelper.ReplaceInvalidCharactersInFileName(sendableAttachment.FileName, '_');
            var fileNameWithExtension = FileNameHelper.AppendExtensionIfMissing(sanitizedFileName, sendableAttachment.FileExtension);
            if (string.IsNullOrEmpty(fileNameWithExtension) && !string.IsNullOrEmpty(sendableAttachment.FileExtension))
            {
                fileNameWithExtension = FileNameHelper.CreateFileNameWithGuid(sendableAttachment.FileExtension, "Attachment_");
            }

            return fileNameWithExtension;
        }

        private ListIntegrationPartner GetProtectedTrustPartner(ObjectContext context)
        {
            // Loads the partner row by its fixed system Uid. The caller handles the null case.
            return context.GetObjectFromTable<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerProtectedTrustUid, ObjectContext.LoadRules.SuppressErrorIfObjectNotFound);
        }
    }
}
