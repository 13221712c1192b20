/*
 * Sends a patient attachment through the ISendDocumentService taken from an initialised
 * AppServerCompositionRoot. One attachment row is saved, then SendAttachment receives a sendable
 * built from that row and send data whose provider recipient offers a fax. Success must leave one
 * FaxQueue row holding the number's digits, the recipient's name, the attachment uid as
 * Parameters, and the user and patient. A second send with an extension the fax refuses must fail
 * and queue nothing. Sendable and SendData assemble the two arguments.
 */
using System;
using System.IO;
using System.Linq;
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
    /// Sending a patient's document to a provider's fax through the start's container: the fax is queued with the
    /// cleaned number, the recipient and the attachment to send, and the disclosure is audited; a file type the fax
    /// can't carry stops the send.
    /// </summary>
    [Collection("Start")]
    public class SendDocumentsFaxTests
    {
        [Fact]
        public void DocumentIsQueuedForTheProvidersFaxAndUnsupportedFilesAreRefused()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                var patient = new PersonFactory(context).CreateObject();
                var attachment = new AttachmentFactory(context).CreateObject();
                attachment.FileName = "referral.pdf";
                attachment.FileExtension = ".pdf";
                attachment.AttachmentContentSize = 1200;
                context.SaveChanges();

                var service = scope.GetService<ISendDocumentService>();
                Guid user = Guid.NewGuid(), provider = Guid.NewGuid();
                // The service gets a fresh context, separate from the one that saved the
                // attachment.
                var result = service.SendAttachment(new ObjectContext(), Sendable(attachment, patient.PersonUid), SendData(scope, user, provider, "(555) 123-4567"));

                Assert.True(result.IsSuccess);
                // Exactly one queued fax row must exist after the send.
                var fax = Assert.Single(new FaxQueueFactory(new ObjectContext()).FindAllObjects());
                // The parentheses, space and dash are stripped from "(555) 123-4567", leaving only
                // its ten digits.
                Assert.Equal("5551234567", fax.FaxNumber);
                Assert.Equal("Dr. Smith", fax.FaxReceipientName);
                Assert.Equal(attachment.AttachmentUid.ToString(), fax.Parameters);
                Assert.Equal(user, fax.UserUid);
                Assert.Equal(patient.PersonUid, fax.PatientUid);

                // A new sendable for the same attachment with only its extension changed. The
                // number is already digits-only, so the refusal can only come from the file type.
                var text = Sendable(attachment, patient.PersonUid);
                text.FileExtension = ".xyz";
                Assert.False(service.SendAttachment(new ObjectContext(), text, SendData(scope, user, provider, "5551234567")).IsSuccess);
                // The count is still one, so the refused send queued nothing.
                Assert.Single(new FaxQueueFactory(new ObjectContext()).FindAllObjects());
            }
        }

        /// <summary>
        /// The service takes the extension from this object, not from the saved row: changing only
        /// the sendable's extension is enough to make the send fail.
        /// </summary>
        static SendDocumentSendableAttachment Sendable(Attachment attachment, Guid patient)
        {
            return new SendDocumentSendableAttachment { AttachmentUid = attachment.AttachmentUid, PatientUid = patient, FileName = attachment.FileName, FileExtension = attachment.FileExtension };
        }

        static SendDocumentSendData SendData(AppServerCompositionRoot scope, Guid user, Guid provider, string faxNumber)
        {
            // The recipient gets the container's interface locator. Setting IsFaxAvailable to true
            // marks its fax as usable for this send.
            var recipient = new SendDocumentProviderRecipient(scope.GetService<ISendDocumentInterfaceLocator>()) { IsFaxAvailable = true };
            recipient.RecipientDetails.RecipientUid = provider;
            recipient.RecipientDetails.RecipientName = "Dr. Smith";
            recipient.Fax.FaxNumber = faxNumber;
            var sendData = new SendDocumentSendData { Recipient = recipient };
            sendData.CurrentUser.UserUid = user;
            // These are the disclosure-audit fields naming who disclosed the document.
            sendData.AuditCreationData.DisclosedByUid = user;
            sendData.AuditCreationData.DisclosedBy = "Front Desk";
            return sendData;
        }
    }
}
