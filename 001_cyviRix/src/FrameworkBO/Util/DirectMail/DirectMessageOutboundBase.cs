/*
 * Queues an outbound Direct mail message by creating a TransmissionOutbound record in the caller's
 * object context and storing the message, with its attachments, as XML in that record.
 * SendOutbound first resolves the TransmissionConfiguration, then creates a Queued record and
 * links it to the message. It then runs the subclass's partner update, the subclass's message
 * validation and the attachment checks, in that order. A DirectMessageException from any of these
 * is not rethrown: the record is saved in Error status instead. Any other exception propagates,
 * and this method then serializes and saves nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using cyviRix.Framework.ClinicalDocument;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using Neo;
using Neo.Framework;
using Neo.Core;

namespace FrameworkBO.Util.DirectMail
{
    /// <summary>
    /// Subclasses supply the two abstract hooks, which SendOutbound calls in order inside its try
    /// block.
    /// </summary>
    public abstract class DirectMessageOutboundBase
    {
        /// <summary>
        /// 1024 * 10000 = 10,240,000 bytes. An attachment whose Content.Length is larger fails
        /// validation, and one of exactly this size passes.
        /// </summary>
        public const int MaxAttachmentSize = 1024 * 10000;
        protected readonly PrmTracing TraceDirectMessage = new PrmTracing("DirectMessage");

        /// <summary>
        /// Runs before any validation, so partner-specific fields are already set when a later
        /// check fails. A DirectMessageException thrown here is also recorded on the record as an
        /// error.
        /// </summary>
        protected abstract void UpdateTransmissionOutboundForPartner(TransmissionOutbound tob);
        /// <summary>
        /// Throwing DirectMessageException records an Error record; any other exception type aborts
        /// the send without saving.
        /// </summary>
        protected abstract void ValidateMessage(DirectMailMessage dmm);

        /// <summary>
        /// dmm.Identifier must carry a non-empty TransmissionConfigurationUid, and
        /// outboundAttachments must be enumerable. Configuration lookup failures happen before the
        /// try, so they propagate and no record is saved.
        /// </summary>
        public void SendOutbound(ObjectContext objectContext, DirectMailMessage dmm, IList<DirectMessageOutboundAttachment> outboundAttachments)
        {
            bool okToSave = false;
            var configuration = FindTransmissionConfiguration(objectContext, dmm);

            var outboundFactory = new TransmissionOutboundFactory(objectContext);
            var transmissionOutbound = outboundFactory.CreateObject();
            transmissionOutbound.TransmissionType = configuration.TransmissionType;
            transmissionOutbound.Status = TransmissionOutbound.Statuss.Queued;
            transmissionOutbound.NumberOfTransmissionAttempts = 0;
            transmissionOutbound.EnqueuedTimestamp = DateTime.Now;
            // Stamps the new record's uid onto the message, so the XML stored later refers back to
            // this record.
            dmm.Identifier.TransmissionOutboundUid = transmissionOutbound.TransmissionOutboundUid;

            try
            {
                UpdateTransmissionOutboundForPartner(transmissionOutbound);
                ValidateMessage(dmm);
                ValidateAttachments(outboundAttachments);

                TraceDirectMessage.TraceInformation("SendOutbound Direct Message (Queued) To {0} From {1} TransmissionOutboundUid {2}",
                    DirectMailMessage.BuildRecipientList(dmm, false), dmm.FromEmail, transmissionOutbound.TransmissionOutboundUid);
                okToSave = true;
            }
            catch (DirectMessageException ex)
            {
                var commonText = FormatExceptionCommonText(dmm);
                transmissionOutbound.Status = TransmissionOutbound.Statuss.Error;
                transmissionOutbound.LastError = ex.Message + commonText;
                transmissionOutbound.ProviderUid = dmm.Identifier.SendingProviderUid;
                transmissionOutbound.ServiceSiteUid = dmm.Identifier.SendingServiceSiteUid;
                // Reads the message's existing Attachments, not outboundAttachments, which are
                // only added during serialization in the finally block. Only the first
                // attachment's patient is recorded.
                if (dmm.Attachments.Count > 0)
                {
                    transmissionOutbound.PatientUid = dmm.Attachments[0].PatientUid;
                }
                // The attempt count is set to the configuration's maximum instead of the zero set
                // for a queued record.
                transmissionOutbound.NumberOfTransmissionAttempts = configuration.MaxSendAttempts;
                okToSave = true;
            }
            finally
            {
                // okToSave stays false only when an exception other than DirectMessageException
                // leaves the try, or when one is thrown inside the catch. That exception then
                // propagates with nothing serialized or saved.
                if (okToSave)
                {
                    // Serializing appends the outbound attachments to dmm itself, so the caller's
                    // message holds them afterwards.
                    transmissionOutbound.TransmissionControlXML = ConvertMessageToXml(dmm, outboundAttachments);
                    objectContext.SaveChanges(true, 30);
                }
            }
        }

        /// <summary>
        /// Returns text such as " To: a@x From: b@y ", with spaces at both ends so it can be
        /// appended directly to an exception message. Returns null for a null message.
        /// </summary>
        protected virtual string FormatExceptionCommonText(DirectMailMessage dmm)
        {
            if (dmm == null)
            {
                return null;
            }

            var commonText = string.Format(" To: {0} From: {1} ", DirectMailMessage.BuildRecipientList(dmm, false), dmm.FromEmail);
            return commonText;
        }


        /// <summary>
        /// Returns null for an empty uid or when no person is found. Otherwise it returns that
        /// person's full name.
        /// </summary>
        protected string GetPatientName(ObjectContext objectContext, Guid patientUid)
        {
            if (patientUid == Guid.Empty)
            {
                return null;
            }

            var person = new PersonFactory(objectContext).FindObject(patientUid);
            if (person == null)
            {
                return null;
            }
            return person.FullName;
        }

        /// <summary>
        /// Checks run in this order and stop at the first failure: null content, size, file name,
        /// content type, then XML kind. Only the null-content and size failures are traced before
        /// throwing.
        /// </summary>
        protected virtual void ValidateAttachments(IEnumerable<DirectMessageOutboundAttachment> outboundAttachments)
        {
            foreach (var outboundAttachment in outboundAttachments)
            {
                if (outboundAttachment.Content == null)
                {
                    var errorMessage = $"SendOutbound Validation Failed: {outboundAttachment.FileName} - No attachment data.";
                    TraceDirectMessage.TraceError(errorMessage);
                    throw new DirectMessageException(errorMessage);
                }

                if (outboundAttachment.Content.Length > MaxAttachmentSize)
                {
                    var errorMessage = $"SendOutbound Validation Failed: {outboundAttachment.FileName} - Attachment is too big to send. Size: {outboundAttachment.Content.Length} Max Size: {MaxAttachmentSize}";
                    TraceDirectMessage.TraceError(errorMessage);
                    throw new DirectMessageException(errorMessage);
                }
                if (string.IsNullOrEmpty(outboundAttachment.FileName))
                {
                    throw new DirectMessageException("SendOutbound Validation Failed: File name is required.");
                }
                // Rejects any type containing "octet-stream", for example
                // "application/octet-stream".
                if (string.IsNullOrEmpty(outboundAttachment.ContentType) || outboundAttachment.ContentType.Contains("octet-stream"))
                {
                    var errorMessage = $"SendOutbound Validation Failed: {outboundAttachment.FileName} Attachment Content-Type {outboundAttachment.ContentType} is unknown or not supported.";
                    throw new DirectMessageException(errorMessage);
                }
                // Only an exact "application/xml" goes through the CCD check; "text/xml" or a type
                // with parameters skips it.
                if (outboundAttachment.ContentType == "application/xml" && !IsXmlSendable(outboundAttachment))
                {
                    var errorMessage = $"SendOutbound Validation Failed: {outboundAttachment.FileName} - Sending of non CCD/CDA type XML documents not supported.";
                    throw new DirectMessageException(errorMessage);
                }
            }
        }

        private bool IsXmlSendable(DirectMessageOutboundAttachment outboundAttachment)
        {
            // Content is decoded as UTF-8. Empty content gives an empty string and is treated as
            // not sendable.
            var xmlString = Encoding.UTF8.GetString(outboundAttachment.Content);
            if (string.IsNullOrEmpty(xmlString))
            {
                return false;
            }

            var ccdChecker = new ClinicalDocumentTypeChecker(xmlString);
            return ccdChecker.IsCcdTypeDocument();
        }

        /// <summary>
        /// Has a side effect: dmm gains the attachments before it is converted to an XML element.
        /// </summary>
        private string ConvertMessageToXml(DirectMailMessage dmm, IEnumerable<DirectMessageOutboundAttachment> outboundAttachments)
        {
            AddAttachmentDataToMessage(dmm, outboundAttachments);
            var element = DirectMailMessage.ToXmlElement(dmm);
            return element.ToString();
        }

        private static void AddAttachmentDataToMessage(DirectMailMessage dmm, IEnumerable<DirectMessageOutboundAttachment> outboundAttachments)
        {
            // Select is lazy, so each attachment is projected only as the foreach below enumerates
            // it.
            var attachmentsDatas = outboundAttachments.Select(outboundAttachment => new DirectMailMessage.AttachmentData
            {
                ContentType = outboundAttachment.ContentType,
                FileName = outboundAttachment.FileName,
                IsStructuredDocument = outboundAttachment.IsStructuredDocument,
                AttachmentUid = outboundAttachment.AttachmentUid,
                PatientUid = outboundAttachment.PatientUid,
                Content = outboundAttachment.Content,
                AttachmentTypeUid = outboundAttachment.AttachmentTypeUid
            });

            foreach (var attachmentsData in attachmentsDatas)
            {
                dmm.AddAttachment(attachmentsData);
            }
        }

        /// <summary>
        /// Fails with ArgumentOutOfRangeException when the uid is missing. Fails with
        /// InvalidOperationException when the configuration, or its TransmissionType, cannot be
        /// found.
        /// </summary>
        private TransmissionConfiguration FindTransmissionConfiguration(ObjectContext objectContext, DirectMailMessage dmm)
        {
            if (dmm.Identifier == null || dmm.Identifier.TransmissionConfigurationUid == Guid.Empty)
            {
                TraceDirectMessage.TraceError("SendOutbound Validation failed: TransmissionConfigurationUid is required.");
                throw new ArgumentOutOfRangeException("SendOutbound Validation failed: TransmissionConfigurationUid is required.");
            }

            var factory = new TransmissionConfigurationFactory(objectContext);
            var configuration = factory.FindObject(dmm.Identifier.TransmissionConfigurationUid);
            if (configuration == null || configuration.TransmissionType == null)
            {
                throw new InvalidOperationException("Unable to find TransmissionConfiguration " + dmm.Identifier.TransmissionConfigurationUid);
            }

            return configuration;
        }



    }
}
