using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.ClientEndpoints;
using cyviRix.FrameworkBO.Services.Email;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Email.Providers.SendGrid.Interfaces;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// The email administration's provider connection and suppressions through the email endpoint, as a scope of the
    /// start's container builds it, with SendGrid behind the integration hub's stand-in (the SendGrid transmission set
    /// up, no licence and no unsubscribe group made: an unsubscribe goes to the provider's global list).
    /// </summary>
    [Collection("Start")]
    public class TrackedEmailSuppressionTests
    {
        static IEmailClientEndpoint Endpoint(ServerHost host, AppServerCompositionRoot scope, IntegrationHubStandIn hub)
        {
            var context = new ObjectContext();
            var configuration = new TransmissionConfigurationFactory(context).CreateObject(SystemGuid.TransmissionConfigurationSendGridUid);
            configuration.DralanoVaultSyncURL = hub.Url;
            configuration.NorsaviaClientID = "N-7";
            configuration.NorsaviaUsername = "clinic";
            configuration.NorsaviaPassword = "secret";
            context.SaveChanges();
            scope.Initialize(host.RuntimeContext.DBConnection);
            return scope.GetService<IEmailClientEndpoint>();
        }

        // SendGrid's API key is the EMAILNOTIFICATION licence's; with none made, SendGrid refuses every call: the
        // connection check fails, and an unsubscribe is recorded locally but reaches no provider list.
        [Fact]
        public void WithoutTheEmailLicenceTheProviderRefusesTheConnectionCheckAndTheSuppression()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var endpoint = Endpoint(host, scope, hub);
                Assert.False(endpoint.GetIsProviderConnectionAvailable());

                endpoint.ProcessEmailStatusChangeRequest(new EmailStatusChangeRequest { EmailAddress = "pat@example.org", Status = EmailStatusEnum.Unsubscribe, NotificationSendGroup = NotificationSendGroup.PatientStatements }, Guid.NewGuid());

                Assert.All(hub.Requests, r => Assert.Equal(401, r.StatusCode));
                Assert.Contains(hub.Requests, r => r.Resource == "asm/suppressions/global");
                Assert.Equal("Unsubscribe", Assert.Single(endpoint.ReadEmailStatusList("pat@example.org")).Status);
            }
        }

        // A group blocked locally (token "2": patient statements) that the provider allows is written as allowed.
        [Fact]
        public void AResyncWritesAGroupTheProviderAllowsAsAllowed()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                var context = new ObjectContext();
                var block = new EmailStatusBlockFactory(context).CreateObject();
                block.EmailAddress = "pat@example.org";
                block.BlockToken = "2";
                context.SaveChanges();
                scope.Initialize(host.RuntimeContext.DBConnection);
                var endpoint = scope.GetService<IEmailClientEndpoint>();

                endpoint.SyncSendGridProvider(new System.Collections.Generic.Dictionary<string, EmailBlockStatus>());

                var status = Assert.Single(endpoint.ReadEmailStatusList("pat@example.org"));
                Assert.Equal(EmailStatusEnum.UndelivServiceAllowedFromResync.ToString(), status.Status);
                Assert.Equal("2", status.StatusExtension);
            }
        }

        // With no SendGrid transmission saved yet, the provider reads as not set up.
        [Fact]
        public void WithoutTheTransmissionSavedTheProviderIsNotSetUp()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                Assert.False(scope.GetService<ISendGridConfigurationService>().GetIsSetup());
            }
        }
    }
}
