/*
 * Stores raw content and an attachment row under one uid and runs the CompressAttachment task
 * synchronously through the sync task client. It then reads the raw row back in a new context and
 * compares the stored column bytes with what the content property returns.
 */
using System;
using System.IO;
using System.Text;
using cyviRix.ApplicationServer.Images;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    [Collection("Start")]
    public class AttachmentCompressionTests
    {
        // Content stored before its attachment row was joined is stored as it is; the server's CompressAttachment task
        // compresses it in place and marks the attachment, every reader still gets the content, and a second run finds
        // it already compressed.
        [Fact]
        public void CompressAttachmentStoresTheContentCompressedAndReadersStillGetIt()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                // The sync task client takes the current server context, so the context is set
                // before the task runs.
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                // The sentence is 34 ASCII bytes long, and repeating it 200 times gives 6800 bytes
                // of repetitive text that must come out shorter.
                byte[] content = Encoding.ASCII.GetBytes(new StringBuilder().Insert(0, "Knee pain improving with therapy. ", 200).ToString());
                Guid attachmentUid = Guid.NewGuid();
                var context = new ObjectContext();
                // RawAttachment and Attachment share attachmentUid, which is the argument the task
                // receives.
                RawAttachment raw = new RawAttachmentFactory(context).CreateObject(attachmentUid);
                raw.AttachmentContent = content;
                Attachment attachment = new AttachmentFactory(context).CreateObject(attachmentUid);
                attachment.FileName = "note.txt";
                context.SaveChanges();

                object compressed = SyncTaskManagerClient.StartSyncTask(PRMServerContext.Current, typeof(CompressAttachment), attachmentUid);

                Assert.True((bool)compressed);
                RawAttachment stored = new RawAttachmentFactory(new ObjectContext()).FindObject(attachmentUid);
                // The raw column holds the stored bytes, which must be shorter and start with the
                // expected two bytes. AttachmentContent still yields the original content, so
                // readers are unaffected.
                var storedBytes = (byte[])stored.Row["AttachmentContent"];
                Assert.True(storedBytes.Length < content.Length);
                Assert.Equal(new byte[] { 0x1f, 0x8b }, new[] { storedBytes[0], storedBytes[1] });
                Assert.Equal(content, stored.AttachmentContent);
                // A second run on content that is already compressed throws WarningException
                // instead of returning.
                Assert.Throws<WarningException>(() => SyncTaskManagerClient.StartSyncTask(PRMServerContext.Current, typeof(CompressAttachment), attachmentUid));
            }
        }
    }
}
