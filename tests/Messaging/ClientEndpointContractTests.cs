/*
 * Seeds the store with the rows each endpoint reads, initialises the composition root on the
 * host's connection, and calls the endpoints through their contract interfaces. The text-message
 * test creates the partner, the sender job, an inactive schedule for that job and the downloader
 * schedule, but no licence key, and expects each status flag to follow its row. The email tests
 * show that ResetIsBlocked deletes the blocked parameter and reports false once it is gone. They
 * also show that Activate refuses without a licence before any hub call, leaving the reactivation
 * flag set.
 */
using System;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.ClientEndpoints;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// The client endpoints through the WCF contracts they serve, as a scope of the start's container builds them:
    /// text-message readiness from the store's partner and job rows, and the email administration's reset of the
    /// provider's blocked flag and its activation, which the email licence gates (the provider's configuration it offers
    /// the client reports it neither licensed nor set up although the transmission has its credentials).
    /// </summary>
    [Collection("Start")]
    public class ClientEndpointContractTests
    {
        [Fact]
        public void SmsReadinessReportsEachDependencyFromTheStore()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                var context = new ObjectContext();
                // The rows are created under the system ids the status checks for, with no other
                // fields set.
                context.CreateObject<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerTwilioUid);
                new ListJobFactory(context).CreateObject(SystemGuid.NotificationSmsMessageSenderJob);
                // This schedule row exists but is inactive, and the status reports it as off. The
                // job row, by contrast, is reported on just by existing.
                new JobScheduleFactory(context).CreateObject(SystemGuid.NotificationSmsMessageSenderJobSchedule).Inactive = true;
                new JobScheduleFactory(context).CreateObject(SystemGuid.DralanoVaultDownloaderJobSchedule);
                context.SaveChanges();
                scope.Initialize(host.RuntimeContext.DBConnection);

                var status = scope.GetService<INotificationClientEndpoint>().GetSmsDependencyStatus();

                // No licence was seeded, so the licence key is reported off, and
                // IsSMSServiceLicensed agrees.
                Assert.False(status.LicenseKey.IsEnabled);
                Assert.True(status.IntegrationPartner.IsEnabled);
                Assert.True(status.SmsSendJob.IsEnabled);
                Assert.False(status.SmsSendJobSchedule.IsEnabled);
                Assert.True(status.DralanoValutDownloaderJobSchedule.IsEnabled);
                Assert.False(scope.GetService<ISmsClientEndpoint>().IsSMSServiceLicensed());
            }
        }

        [Fact]
        public void ResetIsBlockedClearsTheProvidersBlockedFlagOnce()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                var context = new ObjectContext();
                var blocked = new ListProductParameterFactory(context).CreateObject(SystemGuid.ProductParameterSendGridBlocked);
                blocked.ParameterName = "SendGridBlocked";
                blocked.BoolValue = true;
                context.SaveChanges();
                scope.Initialize(host.RuntimeContext.DBConnection);
                var endpoint = scope.GetService<IEmailClientEndpoint>();

                // When the blocked parameter is found the call returns true. It removes the row
                // instead of just clearing its BoolValue.
                Assert.True(endpoint.ResetIsBlocked());

                Assert.Null(new ListProductParameterFactory(new ObjectContext()).FindObject(SystemGuid.ProductParameterSendGridBlocked));
                // With the row gone, a second reset has nothing to clear and returns false.
                Assert.False(endpoint.ResetIsBlocked());
            }
        }

        [Fact]
        public void EmailActivationIsRefusedWithoutTheEmailLicence()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                context.CreateObject<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerSendGridUid);
                var configuration = new TransmissionConfigurationFactory(context).CreateObject(SystemGuid.TransmissionConfigurationSendGridUid);
                configuration.DralanoVaultSyncURL = hub.Url;
                configuration.NorsaviaClientID = "N-7";
                configuration.NorsaviaUsername = "clinic";
                configuration.NorsaviaPassword = "secret";
                var reactivate = new ListProductParameterFactory(context).CreateObject(SystemGuid.ProductParmeterSendGridReActivateRequired);
                reactivate.ParameterName = "SendGridReActivateRequired";
                reactivate.BoolValue = true;
                context.SaveChanges();
                scope.Initialize(host.RuntimeContext.DBConnection);

                var endpoint = scope.GetService<IEmailClientEndpoint>();
                // Credentials on the transmission are not enough. Without the licence, the
                // configuration reports itself neither licensed nor set up.
                var provider = endpoint.GetEmailProviderConfiguration();
                Assert.False(provider.IsLicensed);
                Assert.False(provider.IsSetup);
                Assert.False(endpoint.Activate(SystemGuid.ListIntegrationPartnerSendGridUid, false));

                Assert.Empty(hub.Requests);
                Assert.True(new ListProductParameterFactory(new ObjectContext()).FindObject(SystemGuid.ProductParmeterSendGridReActivateRequired).BoolValue);
            }
        }
    }
}
