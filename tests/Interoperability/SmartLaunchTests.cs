using System;
using System.IO;
using cyviRix.Framework.Util;
using FrameworkBO.Host;
using FrameworkBO.Server.Identity;
using FrameworkBO.Server.Interfaces.Identity;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// The SMART launch of a linked FHIR app, resolved from the start's container: a facility without the FHIR
    /// licence (product parameter FHIR.License) is refused before any token is asked for (no licence is made here).
    /// </summary>
    [Collection("Start")]
    public class SmartLaunchTests
    {
        [Fact]
        public void LaunchIsRefusedWithoutTheFhirLicence()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var launch = scope.GetService<IFhirSmartLaunchService>().GetSmartFhirLaunchUrl(Guid.NewGuid().ToString(), Guid.NewGuid().ToString()).Result;
                Assert.True(launch.IsFailure);
                Assert.Equal(FhirSmartLaunchService.NOT_LICENSED_MESSAGE, launch.GetFirstError());
            }
        }
    }
}
