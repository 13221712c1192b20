using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.ClientEndpoints;
using cyviRix.FrameworkBO.Services.Email;
using cyviRix.FrameworkBO.Services.Email.Models;
using EmailBlockStatusMasterState = cyviRix.FrameworkBO.Services.Email.EmailBlockStatusMasterState;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Part7
{
    /// <summary>
    /// The email administration's provider connection, suppressions and block status through the email endpoint, as a
    /// scope of the start's container builds it, with SendGrid behind the integration hub's stand-in (the SendGrid
    /// transmission set up, no licence and no unsubscribe group made: an unsubscribe goes to the provider's global list).
    /// </summary>
    [Collection("Start")]
    public class TrackedEmailSuppressionTests
    {
        static IEmailClientEndpoint Endpoint(ServerHost host, AppServerCompositionRoot scope, IntegrationHubStandIn hub, Action<ObjectContext> data)
        {
            var context = new ObjectContext();
            var configuration = new TransmissionConfigurationFactory(context).CreateObject(SystemGuid.TransmissionConfigurationSendGridUid);
            configuration.DralanoVaultSyncURL = hub.Url;
            configuration.NorsaviaClientID = "N-7";
            configuration.NorsaviaUsername = "clinic";
            configuration.NorsaviaPassword = "secret";
            data(context);
            context.SaveChanges();
            scope.Initialize(host.RuntimeContext.DBConnection);
            return scope.GetService<IEmailClientEndpoint>();
        }

        [Fact]
        public void UnsubscribeIsSuppressedAtTheProviderReadBackAsFullyBlockedAndLiftedByResubscribe()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var endpoint = Endpoint(host, scope, hub, context => { });
                Assert.True(endpoint.GetIsProviderConnectionAvailable());

                endpoint.ProcessEmailStatusChangeRequest(new EmailStatusChangeRequest { EmailAddress = "pat@example.org", Status = EmailStatusEnum.Unsubscribe, NotificationSendGroup = NotificationSendGroup.PatientStatements }, Guid.NewGuid());

                Assert.Equal("asm/suppressions/global", hub.Requests.Last().Resource);
                var blocked = Assert.Single(endpoint.ReadBlockStatusAll(BlockStatusSourceEnum.Provider));
                Assert.Equal("pat@example.org", blocked.Key);
                Assert.Equal("Unsubscribe", blocked.Value.BlockToken);
                Assert.Equal(EmailBlockStatusMasterState.FullyBlocked, blocked.Value.MasterState);

                endpoint.ProcessEmailStatusChangeRequest(new EmailStatusChangeRequest { EmailAddress = "pat@example.org", Status = EmailStatusEnum.Resubscribe }, Guid.NewGuid());

                Assert.Empty(endpoint.ReadBlockStatusAll(BlockStatusSourceEnum.Provider));
                Assert.Equal(new[] { "Resubscribe", "Unsubscribe" }, endpoint.ReadEmailStatusList("pat@example.org").Select(s => s.Status).OrderBy(s => s));
            }
        }

        [Fact]
        public void ResyncRecordsTheProvidersNewBlocksAndLiftsLocalBlocksItNoLongerHolds()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var endpoint = Endpoint(host, scope, hub, context =>
                {
                    var local = new EmailStatusBlockFactory(context).CreateObject();
                    local.EmailAddress = "old@example.org";
                    local.BlockToken = "Unsubscribe";
                });
                hub.AddGlobalSuppression("new@example.org");
                Assert.Equal(EmailBlockStatusMasterState.FullyBlocked, endpoint.GetEmailBlockStatusWithProviderRefresh("old@example.org").MasterState);

                Assert.True(endpoint.SyncSendGridProvider(null));

                var lifted = Assert.Single(endpoint.ReadEmailStatusList("old@example.org"));
                Assert.Equal("UndDelivAllowedFromResync", lifted.Status);
                Assert.Equal("From Resync", lifted.Note);
                Assert.Equal("UndDelivPreventedFromResync", Assert.Single(endpoint.ReadEmailStatusList("new@example.org")).Status);
            }
        }
    }
}
