using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    /// <summary>
    /// The patient portal's client configuration through the start's container: the portal's vendor id is kept once set,
    /// a change of subscription asks the setup job to resubscribe, and without a registered licence the portal is not
    /// licensed and has no licence key (the client's check before it configures the portal, which stays in force).
    /// </summary>
    [Collection("Start")]
    public class PortalConfigurationTests
    {
        [Fact]
        public void VendorIdIsKeptSubscriptionChangeAsksToResubscribeAndNoLicenceMeansUnlicensed()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var configuration = scope.GetService<IInteliChartConfigurationClientService>();

                configuration.SetVendorID(new ObjectContext(), "VENDOR-1");
                configuration.SetVendorID(new ObjectContext(), "VENDOR-2");
                Assert.Equal("VENDOR-1", configuration.GetVendorID(new ObjectContext()));

                var context = new ObjectContext();
                configuration.SetSubscriptionStatus(context, false);
                context.SaveChanges();
                Assert.False(configuration.GetSubscriptionStatus(new ObjectContext()));
                Assert.True(configuration.GetForceResubscribeStatus(new ObjectContext()));

                Assert.False(configuration.IsInteliChartLicensed(new ObjectContext()));
                Assert.Equal("", configuration.GetInteliChartLicenseKey(new ObjectContext()));
            }
        }
    }
}
