using System;
using System.IO;
using System.Linq;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.InteliChart;
using Neo.Core;
using Newtonsoft.Json.Linq;
using Stubs.InteliChart;
using Stubs.MobileGateway;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    /// <summary>
    /// The portal's setup job, resolved from the start's container in a job's scope: a subscribed practice that needs a
    /// subscription update gets new credentials and subscribes its callback feed at the portal (its stand-in), with
    /// the callback on the relay URL that the mobile gateway (its stand-in) holds for the practice's client id.
    /// It begins behind the portal's job gate (IcJobChecker: licence asset 540074, which stays in force; no licence is
    /// made): the runner's Run, in a job's scope, as the job host calls it once the gate has passed.
    /// </summary>
    [Collection("Start")]
    public class PortalSetupTests
    {
        [Fact]
        public void SubscribeSendsTheRelayCallbackAndNewCredentialsAndClearsTheUpdateFlag()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var portal = new InteliChartPortal())
            using (var gateway = new MobileGateway("gateway-key"))
            {
                server.RuntimeContext.MobileAPISettings = new MobileApiSettings { GatewayUrl = gateway.BaseUrl.TrimEnd('/'), ApiKey = "gateway-key", GatewayId = "482913t" };
                gateway.Register("482913t", "https://relay.example/482913t/");
                var context = PortalTaskAndPaymentTests.PortalSettings(portal);
                var parameters = new ListProductParameterFactory(context);
                foreach (var uid in new[] { SystemGuid.IntelichartClientIdUid, SystemGuid.InteliChartSentBaseUrl, SystemGuid.IntelichartUsernameUid,
                    SystemGuid.IntelichartPasswordUid, SystemGuid.InteliChartSentNameUid, SystemGuid.InteliChartCredentialResetPeriod })
                    parameters.CreateObject(uid);
                var subscribed = parameters.CreateObject(SystemGuid.InteliChartIsSubscribedUid);
                subscribed.ParameterName = "InteliChart.IsSubscribed";
                subscribed.BoolValue = true;
                parameters.CreateObject(SystemGuid.InteliChartRequiresSubscribeUpdate).ParameterName = "InteliChart.RequiresSubscribeUpdate";
                var processor = context.CreateObject<ListIcProcessor>();
                processor.SendablePayload = processor.MessageName = "SubscribeAppointmentStatusUpdates";
                processor.WebApiDirectory = "api/delegate/appointment-status/subscribe";
                processor.IsSubscribeOperation = true;
                context.SaveChanges();

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    scope.GetService<IInteliChartSetupJobRunner>().Run();
                }

                var sent = JObject.Parse(Assert.Single(portal.ReceivedAt(processor.WebApiDirectory)).Body);
                Assert.Equal("https://relay.example/482913t/api/v1/intelichart/callback/appointment-status", (string)sent["CallbackUrl"]);
                var check = new ObjectContext();
                Func<Guid, ListProductParameter> stored = uid => new ListProductParameterFactory(check).FindObject(uid);
                Assert.Equal("https://relay.example/482913t/", stored(SystemGuid.InteliChartSentBaseUrl).StringValue);
                Assert.Equal(stored(SystemGuid.InteliChartSentNameUid).StringValue, (string)sent["BasicAuthentication"]["Username"]);
                Assert.EndsWith(".482913t", (string)sent["BasicAuthentication"]["Username"]);
                Assert.False(string.IsNullOrEmpty((string)sent["BasicAuthentication"]["Password"]));
                Assert.False(stored(SystemGuid.InteliChartRequiresSubscribeUpdate).BoolValue);
            }
        }
    }
}
