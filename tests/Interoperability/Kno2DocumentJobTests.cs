/*
 * Runs the document-linking job runner from the composition root against an exchange holding fax
 * messages. First the database is seeded with the integration partner whose XML gives the exchange
 * address and login, the prompt parameters, and a map of attachment categories. A message without
 * attachments is suspended. A PDF that is classified and matched to a patient is marked processed
 * and becomes an attachment group, a message and a recipient row. PDFs with an unknown category or
 * no patient are suspended. Every run ends in a NotSupportedException from the metrics step, so
 * each test asserts that first, then checks the state left behind.
 */
using System;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Identity;
using FrameworkBO.Server.Interfaces.AiDocumentLinking;
using FrameworkBO.Server.Interfaces.Caching;
using AppService.Caching.InMemory;
using FrameworkBO.Util;
using System.Linq;
using Neo.Core;
using Stubs.Kno2;
using Stubs.PlatformServices;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// The Kno2 download-and-link job, resolved from the start's container, against the Kno2 exchange's stand-in (and,
    /// for a message with an attachment, the identity server's and the AI document service's stand-ins).
    /// </summary>
    [Collection("Start")]
    public class Kno2DocumentJobTests
    {
        [Fact]
        public void Kno2JobSuspendsAReceivedFaxWithoutAttachmentsAtTheExchange()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var exchange = new Kno2Exchange())
            {
                // The same client name, secret and app id are written into the partner's
                // Production credentials below.
                exchange.RegisterClient("practice", "secret", "app-1");
                // An empty attachments array is the case under test: the job has nothing to
                // download.
                exchange.AddMessage("m-1", "{\"id\":\"m-1\",\"attachments\":[]}");
                var context = new ObjectContext();
                // The partner row is created under the fixed SystemGuid uid rather than a new one.
                var partner = new ListIntegrationPartnerFactory(context).CreateObject(SystemGuid.ListIntegrationPartnerKno2DocumentLinkingUid);
                partner.AdditionalOutboundXML = "<Credentials><Production><BaseUrl>" + exchange.BaseUrl +
                    "</BaseUrl><AppId>app-1</AppId><UserName>practice</UserName><Password>secret</Password></Production></Credentials>";
                var parameters = new ListProductParameterFactory(context);
                // The three prompt parameters take their own names as their text. No document
                // service exists in this test.
                foreach (var name in new[] { "IntroText", "DetailsText", "ResultsText" })
                {
                    var parameter = parameters.CreateObject();
                    parameter.ParameterName = "AI.DocumentLinking.DocumentService.Prompt." + name;
                    parameter.StringValue = name;
                }
                // The category map gets one entry, "Lab Result", with its description in
                // SubstitutionText.
                new MapSourceFactory(context).CreateObject(SystemGuid.MapSource_AiDocumentLinking_AttachmentTypes);
                var item = new MapItemFactory(context).CreateObject();
                item.MapSourceUid = SystemGuid.MapSource_AiDocumentLinking_AttachmentTypes;
                item.MapItemFromName = "Lab Result";
                item.SubstitutionText = "Results of laboratory tests";
                context.SaveChanges();

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    // the run ends with its usage metrics, a stored procedure (README: needs SQL Server)
                    var error = Assert.Throws<NotSupportedException>(() => scope.GetService<IAidlKno2DocumentJobRunner>().Run());
                    Assert.Contains("UpdateGenericUsageMetric", error.Message);
                }

                // The exception does not undo the exchange call: the message's state was changed
                // before the metrics step threw.
                Assert.Equal("suspended", exchange.StateOf("m-1"));
            }
        }

        [Fact]
        public void Kno2JobDownloadsAFaxIdentifiesItsPatientAndLinksItForApproval()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var exchange = new Kno2Exchange())
            using (var identity = new IdentityServerStandIn("api-key-3"))
            using (var documents = new AiDocumentServiceStandIn(identity, "api/documents/summary"))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                // Both caches are cleared before seeding, so the run reads parameters and the
                // identity client from this test's database rather than from an entry cached
                // earlier in the process.
                scope.GetService<IProductParameterCache>().ClearCache(-1);
                scope.GetService<IDralanoCache>().Remove(IdentityApiRepository.IdentityClientCacheKey);
                byte[] fax;
                // The fax is built in memory as a real PDF with iTextSharp, one paragraph per
                // line: category, patient name, birth date, recipient and a result.
                using (var stream = new MemoryStream())
                {
                    var document = new iTextSharp.text.Document();
                    iTextSharp.text.pdf.PdfWriter.GetInstance(document, stream);
                    document.Open();
                    foreach (var line in new[] { "Lab Result", "Patient: Ada Lovelace", "DOB: 03/07/1985", "To: Grace Hopper", "Hemoglobin A1c 6.1 %" })
                        document.Add(new iTextSharp.text.Paragraph(line));
                    document.Close();
                    fax = stream.ToArray();
                }
                exchange.RegisterClient("practice", "secret", "app-1");
                // sizeInBytes is the PDF's actual length, so the declared size matches the bytes
                // added as attachment a-1.
                exchange.AddMessage("m-2", "{\"id\":\"m-2\",\"subject\":\"Fax from the lab\",\"attachments\":[{\"id\":\"a-1\",\"messageId\":\"m-2\",\"mimeType\":\"application/pdf\",\"fileName\":\"a1c.pdf\",\"sizeInBytes\":" + fax.Length + "}]}");
                exchange.AddAttachment("m-2", "a-1", fax);

                var context = new ObjectContext();
                var partner = new ListIntegrationPartnerFactory(context).CreateObject(SystemGuid.ListIntegrationPartnerKno2DocumentLinkingUid);
                partner.AdditionalOutboundXML = "<Credentials><Production><BaseUrl>" + exchange.BaseUrl +
                    "</BaseUrl><AppId>app-1</AppId><UserName>practice</UserName><Password>secret</Password></Production></Credentials>";
                var parameters = new ListProductParameterFactory(context);
                // Each tuple is a parameter name and its string value. The identity API key is
                // stored encrypted with IdentityApiRepository.IdentityHash.
                foreach (var (name, value) in new[] { ("AI.DocumentLinking.DocumentService.Prompt.IntroText", "Classify the document into one of:"),
                    ("AI.DocumentLinking.DocumentService.Prompt.DetailsText", "Find the patient and the recipient."), ("AI.DocumentLinking.DocumentService.Prompt.ResultsText", "Answer in JSON."),
                    ("AIServicesApi.BaseUrl", documents.BaseUrl), ("AI.DocumentLinking.Url", "api/documents/summary"), ("IdentityApi.BaseUrl", identity.BaseUrl),
                    ("IdentityApi.ApiKey", StringCipher.Encrypt(identity.ApiKey, IdentityApiRepository.IdentityHash)), ("IdentityApi.GrantType", "client_credentials") })
                {
                    var parameter = parameters.CreateObject();
                    parameter.ParameterName = name;
                    parameter.StringValue = value;
                }
                // Order linking is switched off through a bool parameter rather than a string one.
                var linkOrders = parameters.CreateObject();
                linkOrders.ParameterName = "AI.DocumentLinking.DocumentService.LinkOrders";
                linkOrders.BoolValue = false;
                // The client secret and client id parameters are created under fixed SystemGuid
                // uids with a name and no value.
                foreach (var (uid, name) in new[] { (SystemGuid.IdentityApiDralanoClientSecret, "IdentityApi.Dralano.ClientSecret"), (SystemGuid.IdentityApiDralanoClientId, "IdentityApi.Dralano.ClientId") })
                    parameters.CreateObject(uid).ParameterName = name;
                // Name and birth date match the PDF's "Patient:" and "DOB:" lines. 03/07/1985,
                // read month first, is 7 March 1985, the date stored here.
                var person = new PersonFactory(context).CreateObject();
                person.FirstName = "Ada";
                person.LastName = "Lovelace";
                person.Birthdate = new NeoDate(new DateTime(1985, 3, 7));
                var patient = new PatientFactory(context).CreateObject();
                patient.PersonUid = person.PersonUid;
                var labResult = new ListAttachmentTypeFactory(context).CreateObject();
                labResult.Name = "Lab Result";
                // The recipient is a user row whose name is written last name first, for the PDF's
                // "To:" line.
                var nurse = new ViewFindUserAndUserGroupFactory(context).CreateObject();
                nurse.UId = Guid.NewGuid();
                nurse.Name = "Hopper, Grace";
                nurse.UserGroupType = "User";
                new MapSourceFactory(context).CreateObject(SystemGuid.MapSource_AiDocumentLinking_AttachmentTypes);
                // the category's attachment type and the recipient mapped to it
                var item = new MapItemFactory(context).CreateObject();
                item.MapSourceUid = SystemGuid.MapSource_AiDocumentLinking_AttachmentTypes;
                item.MapItemFromName = "Lab Result";
                item.SubstitutionText = "Results of laboratory tests";
                // FindTableFromItemUid ties the category to the attachment type and
                // FindTableToItemUid to the user. A "Lab Result" classification thus yields both
                // the attachment's type and the message's recipient.
                item.FindTableFromItemUid = labResult.AttachmentTypeUid;
                item.FindTableToItemUid = nurse.UId;
                context.SaveChanges();

                // the run ends with its usage metrics, a stored procedure (README: needs SQL Server)
                var error = Assert.Throws<NotSupportedException>(() => scope.GetService<IAidlKno2DocumentJobRunner>().Run());
                Assert.Contains("UpdateGenericUsageMetric", error.Message);

                Assert.Equal("processed", exchange.StateOf("m-2"));
                // Exactly one file, the message's single PDF, reached the document service.
                Assert.Equal(new[] { "a1c.pdf" }, documents.FileNames);
                var check = new ObjectContext();
                // Results are traced from the person: the attachment group with the person's uid
                // leads to the message, its recipient row and its typed attachment.
                var group = new RelAttachmentGroupFactory(check).FindFirst("PersonUid = {0}", person.PersonUid);
                var message = new MessageFactory(check).FindObject(group.MessageUid);
                Assert.Equal(SystemGuid.AAMessageType, message.MessageTypeUid);
                Assert.Equal(nurse.UId, new MessageUserFactory(check).FindFirst("MessageUid = {0}", message.MessageUid).UserUid);
                var attachment = new AttachmentFactory(check).FindFirst("AttachmentGroupUid = {0}", group.AttachmentGroupUid);
                Assert.Equal(labResult.AttachmentTypeUid, attachment.AttachmentTypeUid);
            }
        }

        [Fact]
        public void Kno2JobSuspendsFaxesItCannotIdentifyOrMatchToAPatient()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var exchange = new Kno2Exchange())
            using (var identity = new IdentityServerStandIn("api-key-4"))
            using (var documents = new AiDocumentServiceStandIn(identity, "api/documents/summary"))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                scope.GetService<IProductParameterCache>().ClearCache(-1);
                scope.GetService<IDralanoCache>().Remove(IdentityApiRepository.IdentityClientCacheKey);
                exchange.RegisterClient("practice", "secret", "app-1");
                // a referral letter names no category; a lab result names no patient
                foreach (var (id, lines) in new[] { ("m-3", new[] { "Referral letter", "Patient: Ada Lovelace" }), ("m-4", new[] { "Lab Result", "Hemoglobin A1c 6.1 %" }) })
                {
                    byte[] fax;
                    using (var stream = new MemoryStream())
                    {
                        var document = new iTextSharp.text.Document();
                        iTextSharp.text.pdf.PdfWriter.GetInstance(document, stream);
                        document.Open();
                        foreach (var line in lines)
                            document.Add(new iTextSharp.text.Paragraph(line));
                        document.Close();
                        fax = stream.ToArray();
                    }
                    exchange.AddMessage(id, "{\"id\":\"" + id + "\",\"attachments\":[{\"id\":\"a-1\",\"messageId\":\"" + id + "\",\"mimeType\":\"application/pdf\",\"fileName\":\"" + id + ".pdf\",\"sizeInBytes\":" + fax.Length + "}]}");
                    exchange.AddAttachment(id, "a-1", fax);
                }

                var context = new ObjectContext();
                var partner = new ListIntegrationPartnerFactory(context).CreateObject(SystemGuid.ListIntegrationPartnerKno2DocumentLinkingUid);
                partner.AdditionalOutboundXML = "<Credentials><Production><BaseUrl>" + exchange.BaseUrl +
                    "</BaseUrl><AppId>app-1</AppId><UserName>practice</UserName><Password>secret</Password></Production></Credentials>";
                var parameters = new ListProductParameterFactory(context);
                foreach (var (name, value) in new[] { ("AI.DocumentLinking.DocumentService.Prompt.IntroText", "Classify the document into one of:"),
                    ("AI.DocumentLinking.DocumentService.Prompt.DetailsText", "Find the patient and the recipient."), ("AI.DocumentLinking.DocumentService.Prompt.ResultsText", "Answer in JSON."),
                    ("AIServicesApi.BaseUrl", documents.BaseUrl), ("AI.DocumentLinking.Url", "api/documents/summary"), ("IdentityApi.BaseUrl", identity.BaseUrl),
                    ("IdentityApi.ApiKey", StringCipher.Encrypt(identity.ApiKey, IdentityApiRepository.IdentityHash)), ("IdentityApi.GrantType", "client_credentials") })
                {
                    var parameter = parameters.CreateObject();
                    parameter.ParameterName = name;
                    parameter.StringValue = value;
                }
                // every answer is confident enough, so the lab result reaches the patient match
                var confidence = parameters.CreateObject();
                confidence.ParameterName = "AI.DocumentLinking.MinimumConfidenceLevel";
                confidence.IntegerValue = 0;
                foreach (var (uid, name) in new[] { (SystemGuid.IdentityApiDralanoClientSecret, "IdentityApi.Dralano.ClientSecret"), (SystemGuid.IdentityApiDralanoClientId, "IdentityApi.Dralano.ClientId") })
                    parameters.CreateObject(uid).ParameterName = name;
                // The map item has no attachment type or recipient, and no person or patient is
                // saved, so no fax can be linked.
                new MapSourceFactory(context).CreateObject(SystemGuid.MapSource_AiDocumentLinking_AttachmentTypes);
                var item = new MapItemFactory(context).CreateObject();
                item.MapSourceUid = SystemGuid.MapSource_AiDocumentLinking_AttachmentTypes;
                item.MapItemFromName = "Lab Result";
                item.SubstitutionText = "Results of laboratory tests";
                context.SaveChanges();

                // the run ends with its usage metrics, a stored procedure (README: needs SQL Server)
                var error = Assert.Throws<NotSupportedException>(() => scope.GetService<IAidlKno2DocumentJobRunner>().Run());
                Assert.Contains("UpdateGenericUsageMetric", error.Message);
                // Cleared again after the run, so parameters this test cached do not carry into
                // later tests.
                scope.GetService<IProductParameterCache>().ClearCache(-1);

                // Both PDFs reached the document service in message order, so each was suspended
                // after classification, not before download.
                Assert.Equal(new[] { "m-3.pdf", "m-4.pdf" }, documents.FileNames);
                Assert.Equal("suspended", exchange.StateOf("m-3"));
                Assert.Equal("suspended", exchange.StateOf("m-4"));
            }
        }
    }
}
