/*
 * Queues an outbound Direct message as a TransmissionOutbound record and stores the message, with
 * its attachments, as control XML on that record. SendOutbound first resolves the
 * TransmissionConfiguration and then creates the queued record. It then runs the partner hook, the
 * subclass message check and the attachment checks. A DirectMessageException from those steps
 * turns the record into a canceled one instead of aborting. In both cases the record is saved with
 * its XML. Subclasses supply the partner-specific record updates and the message validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using FrameworkBO.Util.DirectMail;
using Neo.Core;
using cyviRix.Framework.ClinicalDocument;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.Surescripts
{
    public abstract class DirectMessageOutboundBase
    {
        /// <summary>
        /// Limit in bytes, compared with a strict greater-than: content of exactly 10,240,000 bytes
        /// passes, and 10,240,001 fails.
        /// </summary>
        public const int MaxAttachmentSize = 10240000;

        protected readonly PrmTracing TraceDirectMessage = new PrmTracing("DirectMessage");

        protected abstract void UpdateTransmissionOutboundForPartner(TransmissionOutbound tob);
        protected abstract void ValidateMessage(DirectMailMessage dmm);

        public void SendOutbound(ObjectContext objectContext, DirectMailMessage dmm, IList<DirectMessageOutboundAttachment> outboundAttachments, bool saveOnCreate = true)
        {
            var queuedForSending = false;
            // This runs outside the try, so a missing or unknown configuration throws straight to
            // the caller and nothing is saved.
            var transmissionConfiguration = FindTransmissionConfiguration(objectContext, dmm);

            var torf = new TransmissionOutboundFactory(objectContext);
            var tob = torf.CreateObject();
            tob.TransmissionType = transmissionConfiguration.TransmissionType;
            tob.Status = TransmissionOutbound.Statuss.Queued;
            tob.EnqueuedTimestamp = DateTime.Now;
            tob.NumberOfTransmissionAttempts = 0;
            // The new record's uid goes onto the message identifier before validation, so the
            // serialized XML carries it whether the record ends up queued or canceled.
            dmm.Identifier.TransmissionOutboundUid = tob.TransmissionOutboundUid;
            try
            {
                UpdateTransmissionOutboundForPartner(tob);
                ValidateMessage(dmm);
                ValidateAttachments(outboundAttachments);
                queuedForSending = true;
                TraceDirectMessage.TraceInformation("SendOutbound Direct Message (Queued) To {0} From {1} TransmissionOutboundUid {2}",
                    DirectMailMessage.BuildRecipientList(dmm, false), dmm.FromEmail, tob.TransmissionOutboundUid);
            }
            catch (DirectMessageException e)
            {
                // Only DirectMessageException is turned into a canceled record. Any other
                // exception leaves queuedForSending false, so the finally block skips
                // serialization and saving.
                var commonText = FormatExceptionCommonText(dmm);

                tob.Status = TransmissionOutbound.Statuss.Canceled;
                tob.LastError = e.Message + commonText;
                tob.ProviderUid = dmm.Identifier.SendingProviderUid;
                tob.ServiceSiteUid = dmm.Identifier.SendingServiceSiteUid;
                // This reads attachments already on the message. The outbound attachments are only
                // added later, in the finally block.
                if (dmm.Attachments.Count > 0)
                {
                    tob.PatientUid = dmm.Attachments[0].PatientUid;
                }
                // The attempt count is set to the configured maximum, so the canceled record shows
                // no attempts remaining.
                tob.NumberOfTransmissionAttempts = transmissionConfiguration.MaxSendAttempts;
                queuedForSending = true;
            }
            finally
            {
                if (queuedForSending) //If it isn't queued for sending, the data is an invalid message, don't want to save it
                {
                    // Serialization also adds the outbound attachments to dmm, so the caller's
                    // message object is changed after this call.
                    tob.TransmissionControlXML = ConvertMessageToXml(dmm, outboundAttachments);
                    // With saveOnCreate false, the caller must call SaveChanges to persist the
                    // record.
                    if (saveOnCreate)
                    {
                        objectContext.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a null message. Otherwise the text has a leading space, for example "
        /// To: a@x From: b@y ", so it can follow an error message directly.
        /// </summary>
        protected virtual string FormatExceptionCommonText(DirectMailMessage dmm)
        {
            if (dmm == null)
            {
                return null;
            }

            var result = " To: " + DirectMailMessage.BuildRecipientList(dmm, false) + " From: " + dmm.FromEmail + " ";

            return result;
        }

        /// <summary>
        /// Returns null either for an empty uid or when no person is found, so callers cannot tell
        /// the two cases apart.
        /// </summary>
        protected string GetPatientName(ObjectContext objectContext, Guid patientUid)
        {
            if (patientUid == Guid.Empty) return null;
            var p = new PersonFactory(objectContext).FindObject(patientUid);
            if (p == null) return null;
            return p.FullName;
        }

        /// <summary>
        /// The checks run in order and the first failure throws. Only the null-content and size
        /// failures are also traced.
        /// </summary>
        protected virtual void ValidateAttachments(IEnumerable<DirectMessageOutboundAttachment> outboundAttachments)
        {
            foreach (var outboundAttachment in outboundAttachments)
            {
                if (outboundAttachment.Content == null)
                {
                    var msg = "SendOutbound Validation Failed: " + outboundAttachment.FileName + " - No attachment data.";
                    TraceDirectMessage.TraceError(msg);
                    throw new DirectMessageException(msg);
                }

                if (outboundAttachment.Content.Length > MaxAttachmentSize)
                {
                    var msg = string.Format("SendOutbound Validation Failed: {0} - Attachment is too big to send. Size: {1} Max Size: {2}",
                        outboundAttachment.FileName, outboundAttachment.Content.Length, MaxAttachmentSize);
                    TraceDirectMessage.TraceError(msg);
                    throw new DirectMessageException(msg);
                }

                if (String.IsNullOrEmpty(outboundAttachment.FileName))
                {
                    throw new DirectMessageException("SendOutbound Validation Failed: File name is required.");
                }

                // A Contains match, so "application/octet-stream" or any type holding that text is
                // rejected.
                if (String.IsNullOrEmpty(outboundAttachment.ContentType) || outboundAttachment.ContentType.Contains("octet-stream"))
                {
                    var msg = "SendOutbound Validation Failed: " + outboundAttachment.FileName + " Attachment Content-Type " + outboundAttachment.ContentType + " is unknown or not supported.";
                    throw new DirectMessageException(msg);
                }

                // Exact string match: only "application/xml" goes through the CCD/CDA check, and
                // other XML content types skip it.
                if (outboundAttachment.ContentType == "application/xml" && !IsXmlSendable(outboundAttachment))
                {
                    var msg = "SendOutbound Validation Failed: " + outboundAttachment.FileName + " - Sending of non CCD/CDA type XML documents not supported.";
                    throw new DirectMessageException(msg);
                }
            }
        }

        private bool IsXmlSendable(DirectMessageOutboundAttachment outboundAttachment)
        {
            // The bytes are decoded as UTF-8 before the document-type check, and empty decoded
            // text counts as not sendable.
            var data = System.Text.Encoding.UTF8.GetString(outboundAttachment.Content);
            if (String.IsNullOrEmpty(data))
            {
                return false;
            }

            var echecker = new ClinicalDocumentTypeChecker(data);
            return echecker.IsCcdTypeDocument();
        }

        private string ConvertMessageToXml(DirectMailMessage dmm, IEnumerable<DirectMessageOutboundAttachment> outboundAttachments)
        {
            AddAttachmentDataToMessage(dmm, outboundAttachments);
            XElement tranControlXml = DirectMailMessage.ToXmlElement(dmm);
            return tranControlXml.ToString();
        }

        /// <summary>
        /// Each outbound attachment is copied field by field into a new AttachmentData and added to
        /// the message.
        /// </summary>
        private static void AddAttachmentDataToMessage(DirectMailMessage dmm, IEnumerable<DirectMessageOutboundAttachment> outboundAttachments)
        {
            foreach (var attachmentData in outboundAttachments.Select(outboundAttachment => new DirectMailMessage.AttachmentData
            {
                ContentType = outboundAttachment.ContentType,
                FileName = outboundAttachment.FileName,
                IsStructuredDocument = outboundAttachment.IsStructuredDocument,
                AttachmentUid = outboundAttachment.AttachmentUid,
                PatientUid = outboundAttachment.PatientUid,
                Content = outboundAttachment.Content,
                AttachmentTypeUid = outboundAttachment.AttachmentTypeUid
            }))
            {
                dmm.AddAttachment(attachmentData);
            }
        }

        private TransmissionConfiguration FindTransmissionConfiguration(ObjectContext objectContext, DirectMailMessage dmm)
        {
            // A missing identifier and an empty uid give the same ArgumentOutOfRangeException.
            if (dmm.Identifier == null || dmm.Identifier.TransmissionConfigurationUid == Guid.Empty)
            {
                TraceDirectMessage.TraceError("SendOutbound Validation failed: TransmissionConfigurationUid is required.");
                throw new ArgumentOutOfRangeException("SendOutbound Validation failed: TransmissionConfigurationUid is required.");
            }

            var tc = new TransmissionConfigurationFactory(objectContext).FindObject(dmm.Identifier.TransmissionConfigurationUid);

            // A configuration without a TransmissionType is treated like a missing one, because
            // SendOutbound copies that type onto the record.
            if (tc == null || tc.TransmissionType == null)
            {
                throw new InvalidOperationException("Unable to find TransmissionConfiguration " + dmm.Identifier.TransmissionConfigurationUid);
            }
            return tc;
        }
    }
}
