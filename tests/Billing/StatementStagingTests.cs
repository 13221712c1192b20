using System;
using System.IO;
using System.Text;
using System.Threading;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Services.BatchProcessing.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.BatchProcessHandlers.Statements;
using cyviRix.FrameworkBO.BatchProcessHandlers.Statements.Commands;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    [Collection("Start")]
    public class StatementStagingCommandTests
    {
        // The statement batch's create-attachment command (as its staging step makes it) stores a detail's generated
        // document as a statement attachment linked to the statement and, through its group, to the responsible party;
        // a detail without a generated document gets none.
        [Fact]
        public void TheCreateAttachmentCommandStoresTheGeneratedStatementAndRefusesADetailWithoutOne()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var document = new StatementBatchProcessDocument("Statement", Guid.NewGuid(), Guid.NewGuid())
                {
                    FullFileName = "Lovelace_Statement.pdf",
                    ContentType = "application/pdf"
                };
                document.DocumentAsBase64(Encoding.ASCII.GetBytes("%PDF-1.4 statement"));
                BatchProcessDetail generated = NewDetail(context, XElementObjectSerializer.ToXElement(document).ToString());
                BatchProcessDetail empty = NewDetail(context, null);
                context.SaveChanges();
                var commands = new StatementCommandFactory();
                var db = server.RuntimeContext.DBConnection;

                var created = commands.CreateCreateAttachmentCommand(db, CancellationToken.None, new BatchProcessStagingRequest { BatchProcessDetailUid = generated.BatchProcessDetailUid }).Execute();
                var refused = commands.CreateCreateAttachmentCommand(db, CancellationToken.None, new BatchProcessStagingRequest { BatchProcessDetailUid = empty.BatchProcessDetailUid }).Execute();

                Assert.True(created.IsSuccess);
                Assert.False(refused.IsSuccess);
                Assert.StartsWith("No statement document was generated", refused.ResultMessage);
                var check = new ObjectContext();
                Guid attachmentUid = check.GetObject<StatementBatchDetail>(generated.Uid).AttachmentUid;
                Attachment attachment = check.GetObject<Attachment>(attachmentUid);
                Assert.Equal(SystemGuid.AttachmentTypeStatement, attachment.AttachmentTypeUid);
                Assert.Equal(".pdf", attachment.FileExtension);
                Assert.Equal("%PDF-1.4 statement", Encoding.ASCII.GetString(attachment.RawAttachment.AttachmentContent));
                RelAttachmentGroup accountLink = new RelAttachmentGroupFactory(check).FindFirst("AttachmentGroupUid = {0}", attachment.AttachmentGroupUid);
                Assert.Equal(document.AccountResponsiblePartyUid, accountLink.AccountResponsiblePartyUid);
                Assert.Equal(Guid.Empty, check.GetObject<StatementBatchDetail>(empty.Uid).AttachmentUid);
            }
        }

        // The staging step's notify command, with the sender a scope of the start's container gives (as the statement
        // batch handler takes it), reads the detail's responsible party and the statement template and hands the
        // statement-available e-mail to the notification senders. A company's sender has no address lookup for the
        // statements group (the product registers its one lookup for marketing), so it refuses; a person's addresses
        // need SQL Server (README, "Notifications to a person").
        [Fact]
        public void TheNotifyCommandHandsTheStatementNoticeToTheResponsiblePartysSender()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                var context = new ObjectContext();
                var party = new AccountResponsiblePartyFactory(context).CreateObject();
                party.CorporationUid = new CorporationFactory(context).CreateObject().CorporationUid;
                BatchProcessDetail detail = NewDetail(context, null);
                context.GetObject<StatementBatchDetail>(detail.Uid).AccountResponsiblePartyUid = party.AccountResponsiblePartyUid;
                var template = context.CreateObject<ListFormattingTemplate>(SystemGuid.DefaultPortalAccountResponsiblePartyStatementEmailTemplate);
                template.IsPersonNotification = true;
                template.IsPersonNotificationConfigured = true;
                template.Template = @"{\rtf1\ansi Your new statement is ready.\par }";
                context.SaveChanges();
                scope.Initialize(server.RuntimeContext.DBConnection);
                var sender = scope.GetService<IStatementNotificationSenderService>();

                var notify = new StatementCommandFactory().CreateNotifyResponsiblePartyOfNewStatementCommand(server.RuntimeContext.DBConnection, detail.BatchProcessDetailUid, sender);

                Assert.Equal("PatientStatements", Assert.Throws<NotImplementedException>(() => notify.Execute()).Message);
            }
        }

        static BatchProcessDetail NewDetail(ObjectContext context, string detailXml)
        {
            StatementBatchDetail statement = new StatementBatchDetailFactory(context).CreateObject();
            BatchProcessDetail detail = new BatchProcessDetailFactory(context).CreateObject();
            detail.Uid = statement.StatementBatchDetailUid;
            detail.DetailXml = detailXml;
            return detail;
        }
    }
}
