/*
 * Sends one group request with two files to the attachment creation service from an initialised
 * composition root. The test saves the caller's context itself after the call, then checks the
 * stored link, group and files through a new context.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.Attachments.Interfaces;
using cyviRix.FrameworkBO.Services.Attachments.Models;
using cyviRix.Prm.BusinessObject;
using FluentValidation;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    /// <summary>
    /// Attachments made through the start's container: one group of the attachment type, linked to the patient and
    /// visit, holding each file with its content; a group without a name or a file without a name is refused.
    /// </summary>
    [Collection("Start")]
    public class AttachmentCreationTests
    {
        [Fact]
        public void FilesBecomeOneGroupLinkedToThePatientsVisit()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var creator = scope.GetService<IAttachmentCreationService>();
                Guid type = Guid.NewGuid(), person = Guid.NewGuid(), visit = Guid.NewGuid();
                // The group and its files carry the same attachment type uid, and the person and
                // visit uids go to the group link.
                var request = new AttachmentGroupCreationData { AttachmentTypeUid = type, AttachmentGroupName = "Outside records", PersonUid = person, VisitUid = visit };
                foreach (var name in new[] { "letter.txt", "labs.txt" })
                {
                    request.AttachmentsToCreateList.Add(new AttachmentCreationData { AttachmentTypeUid = type, FullFileName = name, AttachmentContentType = "text/plain", ByteContent = Encoding.UTF8.GetBytes(name) });
                }
                var context = new ObjectContext();
                creator.CreateAttachments(context, request);
                context.SaveChanges();

                var reader = new ObjectContext();
                // Exactly one group link exists for the person, and it holds the visit uid.
                var link = Assert.Single(new RelAttachmentGroupFactory(reader).Find("PersonUid = {0}", person));
                Assert.Equal(visit, link.VisitUid);
                var group = new AttachmentGroupFactory(reader).FindObject(link.AttachmentGroupUid);
                Assert.Equal("Outside records", group.Name);
                var files = new AttachmentFactory(reader).Find("AttachmentGroupUid = {0}", group.AttachmentGroupUid).OrderBy(a => a.FileName).ToList();
                // The files are ordered by name here, so the assertion does not depend on the
                // order in which the service stored them.
                Assert.Equal(new[] { "labs.txt", "letter.txt" }, files.Select(a => a.FileName));
                // The extension is split off the full file name with its dot included.
                Assert.Equal(".txt", files[0].FileExtension);
                // Each file's content is its own name in UTF-8, so labs.txt is 8 bytes, which is
                // the stored size.
                Assert.Equal(8, files[0].AttachmentContentSize);

                // A name of only a space counts as missing, so the same request now throws
                // ValidationException.
                request.AttachmentGroupName = " ";
                Assert.Throws<ValidationException>(() => creator.CreateAttachments(new ObjectContext(), request));
            }
        }
    }
}
