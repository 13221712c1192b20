/*
 * Sends a text attachment by secure email through ISendDocumentService from a composition root on
 * the host's database. An integration partner row holds the gateway credentials in its outbound
 * XML. Three sends share the same saved attachment and partner: one whose address text holds only
 * a separator, one to two addresses that must succeed and leave exactly one disclosure audit for
 * the patient, and one after the partner is made inactive. SendData sets SendType.SecureMail and
 * IsTestActive on every call, and the patient is both the document's owner and its recipient.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.SendDocuments;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;
using cyviRix.FrameworkBO.Services.SendDocuments.Recipients;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    /// <summary>
    /// Sending a patient's document by secure email through the start's container, with the secure mail partner's
    /// gateway credentials (the Protected Trust integration partner) and the test system active, so the message is
    /// built but no gateway is reached: the attachment is marked sent and its disclosure recorded; without a To
    /// address, or with the partner inactive, nothing is sent.
    /// </summary>
    [Collection("Start")]
    public class SendDocumentsSecureEmailTests
    {
        [Fact]
        public void DocumentIsMailedWithThePartnersCredentialsAndRefusedWithoutThem()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                var patient = new PersonFactory(context).CreateObject();
                var attachment = new AttachmentFactory(context).CreateObject();
                attachment.FileName = "referral.txt";
                attachment.FileExtension = ".txt";
                // Unlike the fax test, real bytes are stored here, written through the
                // attachment's RawAttachment property.
                attachment.RawAttachment.AttachmentContent = Encoding.ASCII.GetBytes("Referral for cardiology.");
                // The partner is created under its fixed system Uid; the inactive case later
                // changes this same row.
                var partner = new ListIntegrationPartnerFactory(context).CreateObject(SystemGuid.ListIntegrationPartnerProtectedTrustUid);
                // The credentials live in the partner's outbound XML, not in the send arguments.
                partner.AdditionalOutboundXML = "<ProtectedTrustCredentials><Url>smtp.example.org</Url><Port>587</Port>" +
                    "<Username>clinic</Username><Password>s3cret</Password></ProtectedTrustCredentials>";
                context.SaveChanges();

                var service = scope.GetService<ISendDocumentService>();
                Guid user = Guid.NewGuid();
                // The address text holds a separator and spaces but no address, and the test
                // expects it to count as having no To address.
                var noAddress = service.SendAttachment(new ObjectContext(), Sendable(attachment, patient.PersonUid), SendData(scope, user, patient.PersonUid, " ; "));
                Assert.Contains("Secure Email requires a To Email Address!", noAddress.GetFirstError());

                var sendable = Sendable(attachment, patient.PersonUid);
                // Two addresses joined by a semicolon are given in one To field.
                var sent = service.SendAttachment(new ObjectContext(), sendable, SendData(scope, user, patient.PersonUid, "pat@example.org; guardian@example.org"));
                // The first error doubles as the assertion message, so a failed send shows its
                // reason.
                Assert.True(sent.IsSuccess, sent.GetFirstError());
                // WasSent is set on the descriptor object that was passed in, which is why this
                // one is kept in a variable.
                Assert.True(sendable.WasSent);
                // Exactly one audit exists, so the refused first send recorded none.
                var disclosure = Assert.Single(new RecordDisclosureAuditFactory(new ObjectContext()).FindAllObjects());
                Assert.Equal(patient.PersonUid, disclosure.PatientUid);

                // Inactive is saved through the original context so that the next send, which uses
                // a fresh context, reads the change.
                partner.Inactive = true;
                context.SaveChanges();
                var inactive = service.SendAttachment(new ObjectContext(), Sendable(attachment, patient.PersonUid), SendData(scope, user, patient.PersonUid, "pat@example.org"));
                Assert.Contains("Protected Trust Integration Partner is inactive.", inactive.GetFirstError());
            }
        }

        static SendDocumentSendableAttachment Sendable(Attachment attachment, Guid patient)
        {
            return new SendDocumentSendableAttachment { AttachmentUid = attachment.AttachmentUid, PatientUid = patient, FileName = attachment.FileName, FileExtension = attachment.FileExtension };
        }

        static SendDocumentSendData SendData(AppServerCompositionRoot scope, Guid user, Guid patient, string to)
        {
            var recipient = new SendDocumentPatientRecipient(scope.GetService<ISendDocumentInterfaceLocator>());
            recipient.RecipientDetails.RecipientUid = patient;
            recipient.RecipientDetails.RecipientName = "Hart, Liam";
            // The From address is fixed; only To differs between the three sends.
            recipient.SecureMessage = new SecureMessageArguments { ToEmailAddress = to, FromEmailAddress = "office@example.org", IsTestActive = true };
            // SendType is set explicitly here, whereas the fax test leaves it unset.
            var sendData = new SendDocumentSendData { Recipient = recipient, SendType = SendType.SecureMail };
            sendData.Message.Subject = "Referral";
            sendData.Message.Message = "The referral is attached.";
            sendData.CurrentUser.UserUid = user;
            sendData.AuditCreationData.DisclosedByUid = user;
            sendData.AuditCreationData.DisclosedBy = "Front Desk";
            return sendData;
        }
    }
}
