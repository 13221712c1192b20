using System;
using System.Collections.Generic;
using System.IO;
using ApplicationServer.Interfaces.Jobs;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    /// <summary>
    /// The portal's job gate, resolved from the start's container: a portal job runs only where the portal is licensed,
    /// its integration partner active and the vendor id set (the portal configuration over the store); otherwise the
    /// job's host is marked done with every reason. No licence is made, so the licence check always stops it here.
    /// </summary>
    [Collection("Start")]
    public class PortalJobGateTests
    {
        private sealed class Host : IJobHost
        {
            public int StatusPercentComplete { get; set; }
            public string StatusMessage { get; set; }
        }

        // A job set to notify on failure only gets a task message for its error; one set to notify on success only does not.
        [Fact]
        public void AJobErrorIsSentWhereTheJobNotifiesOnFailure()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var notification = new PremiumPatientPortalJobErrorNotification(scope.GetService<IAppServerDbContext>(), scope.GetService<ITaskMessageCreator>());
                var users = new List<Guid> { Guid.NewGuid() };

                notification.ErrorNotification("Push failed", "Timeout", new InteliChartJobNotification { IsEnabled = true, NotifyOnSuccess = true, Users = users });
                Assert.Empty(new MessageFactory(new ObjectContext()).FindAllObjects());
                notification.ErrorNotification("Push failed", "Timeout", new InteliChartJobNotification { IsEnabled = true, NotifyOnFailure = true, Users = users });
                Assert.Equal("Push failed", Assert.Single(new MessageFactory(new ObjectContext()).FindAllObjects()).Header);
            }
        }

        [Fact]
        public void PortalJobStopsWithEveryMissingConditionAndTheLicenceStaysRequired()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var gate = scope.GetService<IIcJobChecker>();
                var host = new Host();
                Assert.False(gate.CanRunJob(host, "PortalPush"));
                Assert.Equal(100, host.StatusPercentComplete);
                Assert.Equal("PortalPush Job not able to run: Is not licensed. Is not active. VendorId not configured.", host.StatusMessage);

                var context = new ObjectContext();
                new ListIntegrationPartnerFactory(context).CreateObject(SystemGuid.InteliChartIntegrationPartnerUid);
                var vendorId = new ListProductParameterFactory(context).CreateObject();
                vendorId.ParameterName = "InteliChart_VendorID";
                vendorId.StringValue = "V-77";
                context.SaveChanges();

                host = new Host();
                Assert.False(gate.CanRunJob(host, "PortalPush"));
                Assert.Equal("PortalPush Job not able to run: Is not licensed.", host.StatusMessage);
            }
        }
    }
}
