using System;
using System.Collections.Generic;
using System.Text;
using FrameworkBO.Util.DirectMail;
using cyviRix.Prm.BusinessObject.NonEntityObjects.DirectMessage;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.DirectMail
{
    /// <summary>
    /// Builds a Direct message with its attachments and queues it through the Direct partner
    /// (DirectMessageOutbound); saving is left to the caller.
    /// </summary>
    public class DirectMailSender
    {
        /// <summary>
        /// The message from the sender's Direct address, linked to the disclosure audit and to the transmission
        /// configuration's partner. An unknown transmission configuration throws.
        /// </summary>
        public DirectMailMessage CreateDirectMailMessage(string fromDirectMailUserPassword, string toAddress, string fromAddress, string subject, string message,
            Guid transmissionConfigurationUid, Guid recordDisclosureAuditUid, ObjectContext oc)
        {
            DirectMessageIntegrationPartner partner = transmissionConfigurationUid == Guid.Empty ? null
                : DirectMessageIntegrationPartnerRepository.GetDirectMessageIntegrationPartner(oc, transmissionConfigurationUid);
            if (partner == null)
            {
                throw new ArgumentException("Unable to send Direct Message, invalid TransmissionConfigurationUid " + transmissionConfigurationUid);
            }

            var directMailMessage = new DirectMailMessage(toAddress, fromAddress, false)
            {
                Subject = subject,
                PasswordOfFromEmail = fromDirectMailUserPassword,
                IntegrationPartnerVersion = partner.Version,
                FromAddressSubdomain = partner.Subdomain
            };
            directMailMessage.AddIdentifers(new DirectMailMessage.IdentifierData
            {
                RecordDisclosureAuditUid = recordDisclosureAuditUid,
                TransmissionConfigurationUid = transmissionConfigurationUid,
                IntegrationPartnerUid = partner.IntegrationPartnerUid
            });
            directMailMessage.AddBodyData(message, "text/plain");
            return directMailMessage;
        }

        /// <summary>One attachment holding the document's text as UTF-8.</summary>
        public IList<DirectMessageOutboundAttachment> CreateOutboundAttachment(string document, bool isStructuredDocument, Guid attachmentUid, Guid patientUid,
            string fileName, string contentType)
        {
            return new List<DirectMessageOutboundAttachment>
            {
                new DirectMessageOutboundAttachment
                {
                    Content = Encoding.UTF8.GetBytes(document ?? string.Empty),
                    FileName = fileName,
                    ContentType = contentType,
                    IsStructuredDocument = isStructuredDocument,
                    AttachmentUid = attachmentUid,
                    PatientUid = patientUid
                }
            };
        }

        /// <summary>Queues the message in the caller's context without saving it.</summary>
        public void Send(ObjectContext oc, DirectMailMessage message, IList<DirectMessageOutboundAttachment> attachments)
        {
            new DirectMessageOutbound().SendOutbound(oc, message, attachments, false);
        }
    }
}
