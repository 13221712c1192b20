using System.IO;
using cyviRix.Framework.Util;
using FrameworkBO.Host;
using FrameworkBO.Server.InteliChart.Interfaces;
using Xunit;

namespace FrameworkBO.Tests.Part9
{
    /// <summary>
    /// Part 9's on-demand pushes (InteliChartRealTimeActions: a document or statement the portal asks for) are behind the
    /// portal's licence, asset 540074 of the customer licence: the server's portal configuration, resolved from the
    /// start's container, answers it, and nothing in the server sends such a push without it. No licence is made here,
    /// so the portal is not licensed and its licence key, read only behind that check, is empty.
    /// </summary>
    [Collection("Start")]
    public class PortalOnDemandPushTests
    {
        [Fact]
        public void OnDemandPushesAreRefusedWithoutThePortalsLicence()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var configuration = scope.GetService<IInteliChartConfigurationService>();
                Assert.False(configuration.IsInteliChartLicensed());
                Assert.Equal("", configuration.GetInteliChartLicenseKey());
            }
        }
    }
}
