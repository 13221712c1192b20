using System;
using System.IO;
using AppService.Caching.InMemory;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.UserSettings;
using Xunit;

namespace FrameworkBO.Tests.Part4a
{
    /// <summary>
    /// The dosing calculator's dose range warning is behind the FDB dosing licence (asset DRGINT2), which the client
    /// reads from the user's settings (Licenses.HasFdbDosing) before it checks a dose: on a database without a
    /// licence the server's licence load is refused and the user is not licensed for it, so no dose is checked here.
    /// </summary>
    [Collection("Start")]
    public class DoseRangeTests
    {
        [Fact]
        public void DoseRangeCheckingIsNotLicensedWithoutTheFdbDosingLicence()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                // The user's settings document as the settings repository keeps it (reading it needs SQL Server), with no licence.
                Guid userUid = Guid.NewGuid();
                var document = new PartialThreadSafeXmlDocument(null);
                document.LoadXml("<CurrentUser><Properties><PersonUid>" + userUid + "</PersonUid></Properties></CurrentUser>");
                scope.GetService<IDralanoCache>().Add("prmCurrentUserXml:" + userUid, (document, DateTime.Now, DateTime.Now));
                var user = scope.GetService<IPrmCurrentUserSettingsRepository>();
                Assert.True(user.Init(userUid));
                string message;
                Assert.False(user.ReloadLicense(out message));
                Assert.Equal("The database is not licensed", message);

                // The check the user's settings map into Licenses.HasFdbDosing (the rest of those settings needs SQL Server).
                Assert.False(user.HasLicense("DRGINT2"));
            }
        }
    }
}
