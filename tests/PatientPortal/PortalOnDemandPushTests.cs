/*
 * Checks the portal's on-demand sends against an InteliChartPortal object that records requests by
 * path and serves the replies queued for each path. The sends covered are a document push, a
 * practice-person link, a statement push, a chart update action and an attachment fetch. Each test
 * saves the rows a send reads in the context from PortalTaskAndPaymentTests.PortalSettings,
 * usually including a request processor that names the payload and its path. It then resolves the
 * sender from a fresh AppServerCompositionRoot. Assertions cover both the returned result and what
 * reached the portal, so a refusal is shown to come before any request.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using AppService.Core.Models.InteliChart;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.InteliChart;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using Neo.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.InteliChart;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    /// <summary>
    /// The portal's on-demand pushes, resolved from the start's container against the portal's stand-in: a document the
    /// portal asks for is sent with its stored content and the MIME type of its file name; an unknown document is
    /// refused before anything is sent.
    /// The caller asks the portal's licence (asset 540074, which stays in force; no licence is made) first; the
    /// server's push has no check of its own and runs as it is.
    /// </summary>
    [Collection("Start")]
    public class PortalOnDemandPushTests
    {
        [Fact]
        public void RequestedDocumentIsSentWithItsContentAndAnUnknownOneIsRefused()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var portal = new InteliChartPortal())
            {
                var context = PortalTaskAndPaymentTests.PortalSettings(portal);
                var processor = context.CreateObject<ListIcRequestProcessor>();
                // SendablePayload and MessageName get the same value. WebApiDirectory is the path
                // that ReceivedAt checks afterwards.
                processor.SendablePayload = processor.MessageName = "SaveDocumentData";
                processor.WebApiDirectory = "api/documents/data";
                var attachment = new AttachmentFactory(context).CreateObject();
                attachment.FileName = "visit-summary.pdf";
                // The content is the ASCII bytes of a short text. AttachmentContentSize is set to
                // their count, 16, so the stored size matches the raw content.
                var content = Encoding.ASCII.GetBytes("%PDF-1.4 summary");
                attachment.AttachmentContentSize = content.Length;
                // The raw content row takes the attachment's uid both as its key and in
                // AttachmentUid, which ties the bytes to the attachment.
                var raw = new RawAttachmentFactory(context).CreateObject(attachment.AttachmentUid);
                raw.AttachmentUid = attachment.AttachmentUid;
                raw.AttachmentContent = content;
                context.SaveChanges();

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var pushes = scope.GetService<IInteliChartRealTimeActions>();
                    // A random document id matches no attachment, so this send must fail and leave
                    // the documents path empty. Only after that does the saved id get sent.
                    Assert.True(pushes.SendDocument(new SendDocumentDataCallbackDto { VendorDocumentId = Guid.NewGuid().ToString() }).IsFailure);
                    Assert.Empty(portal.ReceivedAt(processor.WebApiDirectory));
                    Assert.True(pushes.SendDocument(new SendDocumentDataCallbackDto { VendorDocumentId = attachment.AttachmentUid.ToString() }).IsSuccess);
                }

                // Exactly one request reached the path, the successful one. Its JSON body carries
                // the id, the content as base64, and a MIME type that must match the .pdf file
                // name.
                var sent = JObject.Parse(Assert.Single(portal.ReceivedAt(processor.WebApiDirectory)).Body);
                Assert.Equal(attachment.AttachmentUid.ToString(), (string)sent["VendorDocumentId"]);
                Assert.Equal(content, Convert.FromBase64String((string)sent["Data"]));
                Assert.Equal("application/pdf", (string)sent["MimeType"]);
            }
        }

        [Fact]
        public void PracticeLinkForAnInactivePersonFailsWithoutSending()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var portal = new InteliChartPortal())
            {
                var context = PortalTaskAndPaymentTests.PortalSettings(portal);
                var processor = context.CreateObject<ListIcRequestProcessor>();
                processor.SendablePayload = processor.MessageName = "SaveIndividualPracticePersonOnDemand";
                processor.WebApiDirectory = "api/practice/person";
                var person = new PersonFactory(context).CreateObject();
                // The inactive person is the only row saved besides the processor, and the link
                // request names that person with a random user id.
                person.Inactive = true;
                context.SaveChanges();

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    // GetProcessorConfig looks up the processor saved above by its payload name,
                    // and the result is handed to SendOnDemand.
                    var config = scope.GetService<IRequestPayloadConfig>().GetProcessorConfig(processor.SendablePayload);
                    var request = JsonConvert.SerializeObject(new IcSaveIndividualPracticePersonOnDemandRequest { PersonId = person.PersonUid, UserId = Guid.NewGuid() });
                    var (sent, result) = scope.GetService<ISaveIndividualPracticePersonOnDemand>().SendOnDemand(config, request);
                    // SendOnDemand returns a pair. The test expects a null first item and a failed
                    // result that is not marked retry-later, and the empty path checked after the
                    // scope confirms that nothing was sent.
                    Assert.Null(sent);
                    Assert.False(result.IsSuccess);
                    Assert.False(result.TryAgainLater);
                }

                Assert.Empty(portal.ReceivedAt(processor.WebApiDirectory));
            }
        }

        [Fact]
        public void StatementRequestWithAMissingIdIsNotReportedAsSent()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var portal = new InteliChartPortal())
            {
                var context = PortalTaskAndPaymentTests.PortalSettings(portal);
                var processor = context.CreateObject<ListIcRequestProcessor>();
                processor.SendablePayload = processor.MessageName = "SaveStatementData";
                processor.WebApiDirectory = "api/statements/data";
                context.SaveChanges();

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    // The statement id is empty. The assertion passes if either the call fails or
                    // its reply reports no success, and the statements path must stay empty either
                    // way.
                    var response = scope.GetService<IInteliChartRealTimeActions>().SendStatement(new SendStatementDataCallbackDto { VendorStatementId = "" });
                    Assert.False(response.IsSuccess && response.Result.Success);
                    Assert.Empty(portal.ReceivedAt(processor.WebApiDirectory));
                }
            }
        }

        [Fact]
        public void ChartUpdateActionWithAnEmptyReplyIsAFailure()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var portal = new InteliChartPortal())
            {
                var context = PortalTaskAndPaymentTests.PortalSettings(portal);
                // This test saves no processor row. It saves a PracticeSettings row and queues an
                // empty reply directly at the chart update path.
                new PracticeSettingsFactory(context).CreateObject();
                context.SaveChanges();
                portal.Enqueue("api/Polling/SaveChartUpdateAction", "");

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var sent = scope.GetService<ISaveChartUpdateAction>().Send(new SaveChartUpdateActionDetails
                    {
                        UpdateType = ChartUpdateEntityType.Address,
                        Action = ChartUpdateAction.Add,
                        EntityId = "E-4410",
                        DiagnosticDetails = new DiagnosticDetails { IcTransactedIdentifierParameters = new IcTransactedIdentifierParameters() }
                    });
                    // The request reaches the portal once, yet the empty reply must produce
                    // SendResult Failure.
                    Assert.Equal(SendResponseResultType.Failure, sent.SendResult);
                }

                Assert.Single(portal.ReceivedAt("api/Polling/SaveChartUpdateAction"));
            }
        }

        [Fact]
        public void AttachmentReplyWithoutSuccessIsAFailureThatNamesTheAttachment()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var portal = new InteliChartPortal())
            {
                var context = PortalTaskAndPaymentTests.PortalSettings(portal);
                var processor = context.CreateObject<ListIcRequestProcessor>();
                processor.SendablePayload = processor.MessageName = "GetAttachmentData";
                processor.WebApiDirectory = "api/attachments/data";
                context.SaveChanges();
                // The queued reply carries a name and a MIME type but no Success field. The test
                // expects Success false and an error message that contains scan.pdf.
                portal.Enqueue(processor.WebApiDirectory, "{\"Name\":\"scan.pdf\",\"MimeType\":\"application/pdf\"}");

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var config = scope.GetService<IRequestPayloadConfig>().GetProcessorConfig(processor.SendablePayload);
                    var (_, result) = scope.GetService<IGetAttachmentData>().SendOnDemand(config,
                        new IcGetAttachmentDataRequest { MessageId = "M-1", AttachmentId = "A-1", PersonId = Guid.NewGuid() });
                    Assert.False(result.AttachmentDataResponse.Success);
                    Assert.Contains("scan.pdf", result.AttachmentDataResponse.ErrorMessage);
                }
            }
        }
    }
}
