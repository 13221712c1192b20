/*
 * Checks that DirectMessageOutbound.SendOutbound records each message as a TransmissionOutbound
 * row under the message's transmission configuration. Message builds a message with a chosen
 * configuration uid and sender password, and Note builds a one-file attachment with a chosen
 * content type. A valid message is stored Queued with its control XML. An invalid one is still
 * stored, but Canceled with its validation error. A message with no usable configuration throws
 * before any row is written.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.DirectMail;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>Direct secure messages queued for sending through the product's Direct partner (IDirectMessageOutbound).</summary>
    [Collection("Start")]
    public class DirectSendTests
    {
        static DirectMailMessage Message(Guid configuration, string password)
        {
            // The first constructor address ends up in the control XML's To element, as the first
            // test checks. A null PasswordOfFromEmail is one of the invalid cases.
            var message = new DirectMailMessage("clinic@direct.example.org", "dr.a@direct.example.org", false) { PasswordOfFromEmail = password, Subject = "Referral" };
            // The configuration uid travels on the identifier data, and this is how SendOutbound
            // finds the TransmissionConfiguration it stores the row under.
            message.AddIdentifers(new DirectMailMessage.IdentifierData { TransmissionConfigurationUid = configuration });
            return message;
        }

        static DirectMessageOutboundAttachment Note(string contentType)
        {
            return new DirectMessageOutboundAttachment { FileName = "note.txt", ContentType = contentType, Content = Encoding.UTF8.GetBytes("Please see the patient.") };
        }

        [Fact]
        public void AValidMessageIsQueuedWithItsControlXmlAndAnInvalidOneIsKeptCanceledWithTheReason()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                TransmissionConfiguration configuration = new TransmissionConfigurationFactory(oc).CreateObject();
                configuration.TransmissionType = "DirectMessage";
                // Canceled rows carry this maximum as their attempt count: both read 5, while the
                // queued row reads 0.
                configuration.MaxSendAttempts = 5;
                oc.SaveChanges();
                IDirectMessageOutbound outbound = new DirectMessageOutbound();

                // Three sends: a valid message, one with no sender password, and one whose
                // attachment content type is not supported.
                outbound.SendOutbound(oc, Message(configuration.TransmissionConfigurationUid, "secret"), new[] { Note("text/plain") }, true);
                outbound.SendOutbound(oc, Message(configuration.TransmissionConfigurationUid, null), new[] { Note("text/plain") }, true);
                outbound.SendOutbound(oc, Message(configuration.TransmissionConfigurationUid, "secret"), new[] { Note("application/octet-stream") }, true);

                // A fresh context reads back what SendOutbound saved, so the assertions see
                // database rows and not objects still held in oc.
                using (var later = new ObjectContext())
                {
                    var sent = new TransmissionOutboundFactory(later).FindAllObjects().ToList();
                    Assert.Equal(3, sent.Count);
                    TransmissionOutbound queued = Assert.Single(sent, t => t.Status == TransmissionOutboundBase.Statuss.Queued);
                    Assert.Equal("DirectMessage", queued.TransmissionType);
                    Assert.Equal("Direct Message", queued.RawMessage);
                    Assert.Equal(0, queued.NumberOfTransmissionAttempts);
                    XElement control = XElement.Parse(queued.TransmissionControlXML);
                    Assert.Equal("clinic@direct.example.org", control.Element("To").Value);
                    // The attachment's file name is accepted either as an attribute or as a child
                    // element of Attachment, so the check passes with either XML layout.
                    Assert.Equal("note.txt", control.Element("Attachments").Element("Attachment").Attribute("FileName")?.Value ?? control.Element("Attachments").Element("Attachment").Element("FileName")?.Value);

                    var canceled = sent.Where(t => t.Status == TransmissionOutboundBase.Statuss.Canceled).ToList();
                    Assert.Equal(2, canceled.Count);
                    Assert.All(canceled, t => Assert.Equal(5, t.NumberOfTransmissionAttempts));
                    // Each validation rule produces its own LastError text, and each canceled row
                    // matches one of the two.
                    Assert.Contains(canceled, t => t.LastError.StartsWith("SendOutbound (Nitor) Validation failed: Password of from Direct Address is required."));
                    Assert.Contains(canceled, t => t.LastError.Contains("Attachment Content-Type application/octet-stream is unknown or not supported."));
                }
            }
        }

        [Fact]
        public void AMessageWithoutATransmissionConfigurationIsRefusedAndNothingIsQueued()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                IDirectMessageOutbound outbound = new DirectMessageOutbound();

                // Guid.Empty is refused with ArgumentOutOfRangeException, and a fresh Guid that
                // matches no saved configuration with InvalidOperationException. In both cases the
                // final assertion finds no outbound row.
                Assert.Throws<ArgumentOutOfRangeException>(() => outbound.SendOutbound(oc, Message(Guid.Empty, "secret"), new DirectMessageOutboundAttachment[0], true));
                Assert.Throws<InvalidOperationException>(() => outbound.SendOutbound(oc, Message(Guid.NewGuid(), "secret"), new DirectMessageOutboundAttachment[0], true));
                Assert.Empty(new TransmissionOutboundFactory(oc).FindAllObjects());
            }
        }
    }
}
