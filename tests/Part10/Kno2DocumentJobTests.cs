using System;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.AiDocumentLinking;
using Neo.Core;
using Stubs.Kno2;
using Xunit;

namespace FrameworkBO.Tests.Part10
{
    /// <summary>
    /// The Kno2 download-and-link job, resolved from the start's container, against the Kno2 exchange's stand-in.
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
                exchange.RegisterClient("practice", "secret", "app-1");
                exchange.AddMessage("m-1", "{\"id\":\"m-1\",\"attachments\":[]}");
                var context = new ObjectContext();
                var partner = new ListIntegrationPartnerFactory(context).CreateObject(SystemGuid.ListIntegrationPartnerKno2DocumentLinkingUid);
                partner.AdditionalOutboundXML = "<Credentials><Production><BaseUrl>" + exchange.BaseUrl +
                    "</BaseUrl><AppId>app-1</AppId><UserName>practice</UserName><Password>secret</Password></Production></Credentials>";
                var parameters = new ListProductParameterFactory(context);
                foreach (var name in new[] { "IntroText", "DetailsText", "ResultsText" })
                {
                    var parameter = parameters.CreateObject();
                    parameter.ParameterName = "AI.DocumentLinking.DocumentService.Prompt." + name;
                    parameter.StringValue = name;
                }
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

                Assert.Equal("suspended", exchange.StateOf("m-1"));
            }
        }
    }
}
