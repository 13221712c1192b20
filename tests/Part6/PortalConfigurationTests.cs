using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Part6
{
    /// <summary>
    /// The patient portal's client configuration through the start's container: the client asks it whether the portal is
    /// licensed (asset 540074 of the customer licence) before it configures the portal (vendor id, subscription, bill
    /// pay, statements). No licence is made here, so the portal is not licensed and has no licence key.
    /// </summary>
    [Collection("Start")]
    public class PortalConfigurationJobTests
    {
        [Fact]
        public void WithoutALicenceThePortalIsNotLicensedAndHasNoKey()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var configuration = scope.GetService<IInteliChartConfigurationClientService>();

                Assert.False(configuration.IsInteliChartLicensed(new ObjectContext()));
                Assert.Equal("", configuration.GetInteliChartLicenseKey(new ObjectContext()));
            }
        }
    }
}
