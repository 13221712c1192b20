using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FrameworkBO.Util.DirectMail
{
    /// <summary>
    /// A Direct secure message: sender (with the password of its Direct account), recipients, subject, bodies,
    /// attachments and the product keys it belongs to. Queued messages are stored as the control XML that
    /// ToXmlElement writes; the transmission service sends them from it.
    /// </summary>
    public class DirectMailMessage
    {
        public DirectMailMessage()
        {
        }

        public DirectMailMessage(string toEmail, string fromEmail, bool useAutoSubdomain)
        {
            if (!string.IsNullOrEmpty(toEmail))
            {
                Recipients.Add(toEmail);
            }
            FromEmail = fromEmail;
            UseAutoSubdomain = useAutoSubdomain;
        }

        public string FromEmail { get; set; }
        public string PasswordOfFromEmail { get; set; }
        public List<string> Recipients { get; set; } = new List<string>();
        public string Subject { get; set; }
        public bool UseAutoSubdomain { get; set; }
        public string FromAddressSubdomain { get; set; }
        public string IntegrationPartnerVersion { get; set; }
        public IdentifierData Identifier { get; private set; } = new IdentifierData();
        public List<BodyData> Bodies { get; } = new List<BodyData>();
        public List<AttachmentData> Attachments { get; } = new List<AttachmentData>();

        public void AddIdentifers(IdentifierData identifiers)
        {
            Identifier = identifiers;
        }

        public void AddBodyData(string content, string contentType)
        {
            Bodies.Add(new BodyData { Content = content, ContentType = contentType });
        }

        public void AddAttachment(AttachmentData attachment)
        {
            Attachments.Add(attachment);
        }

        /// <summary>
        /// The recipients joined by "; " (for logs and errors), or by "," as the transmission wants them when
        /// forTransmission is set; empty for a null message.
        /// </summary>
        public static string BuildRecipientList(DirectMailMessage message, bool forTransmission)
        {
            if (message == null || message.Recipients == null)
            {
                return "";
            }
            return string.Join(forTransmission ? "," : "; ", message.Recipients.Where(r => !string.IsNullOrEmpty(r)));
        }

        /// <summary>
        /// The control XML of a queued message. Attachment content is base64; the sender's password is left out.
        /// </summary>
        public static XElement ToXmlElement(DirectMailMessage message)
        {
            IdentifierData id = message.Identifier ?? new IdentifierData();
            return new XElement("DirectMailMessage",
                new XElement("From", message.FromEmail),
                new XElement("To", BuildRecipientList(message, true)),
                new XElement("Subject", message.Subject),
                new XElement("UseAutoSubdomain", message.UseAutoSubdomain),
                new XElement("FromAddressSubdomain", message.FromAddressSubdomain),
                new XElement("IntegrationPartnerVersion", message.IntegrationPartnerVersion),
                new XElement("Identifiers",
                    new XElement("TransmissionOutboundUid", id.TransmissionOutboundUid),
                    new XElement("TransmissionConfigurationUid", id.TransmissionConfigurationUid),
                    new XElement("IntegrationPartnerUid", id.IntegrationPartnerUid),
                    new XElement("RecordDisclosureAuditUid", id.RecordDisclosureAuditUid),
                    new XElement("ProviderUid", id.ProviderUid),
                    new XElement("SendingProviderUid", id.SendingProviderUid),
                    new XElement("SendingServiceSiteUid", id.SendingServiceSiteUid)),
                new XElement("Bodies", message.Bodies.Select(b => new XElement("Body", new XAttribute("ContentType", b.ContentType ?? ""), b.Content))),
                new XElement("Attachments", message.Attachments.Select(a => new XElement("Attachment",
                    new XAttribute("FileName", a.FileName ?? ""),
                    new XAttribute("ContentType", a.ContentType ?? ""),
                    new XAttribute("IsStructuredDocument", a.IsStructuredDocument),
                    new XAttribute("AttachmentUid", a.AttachmentUid),
                    new XAttribute("PatientUid", a.PatientUid),
                    new XAttribute("AttachmentTypeUid", a.AttachmentTypeUid),
                    a.Content == null ? "" : Convert.ToBase64String(a.Content)))));
        }

        /// <summary>The product keys a message belongs to.</summary>
        public class IdentifierData
        {
            public Guid TransmissionOutboundUid { get; set; }
            public Guid TransmissionConfigurationUid { get; set; }
            public Guid IntegrationPartnerUid { get; set; }
            public Guid RecordDisclosureAuditUid { get; set; }
            public Guid ProviderUid { get; set; }
            public Guid SendingProviderUid { get; set; }
            public Guid SendingServiceSiteUid { get; set; }
        }

        /// <summary>A body part of the message (text and its content type).</summary>
        public class BodyData
        {
            public string Content { get; set; }
            public string ContentType { get; set; }
        }

        /// <summary>An attachment as the message carries it.</summary>
        public class AttachmentData
        {
            public byte[] Content { get; set; }
            public string FileName { get; set; }
            public string ContentType { get; set; }
            public bool IsStructuredDocument { get; set; }
            public Guid AttachmentUid { get; set; }
            public Guid PatientUid { get; set; }
            public Guid AttachmentTypeUid { get; set; }
        }
    }
}
