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
    /// The licences the client reads from the user's settings before the work behind them: the dosing calculator's dose
    /// range warning behind FDB dosing (asset DRGINT2, Licenses.HasFdbDosing) and the IMO problem search in the
    /// terminology service's sessions behind IMO diagnosis (asset CODES, Licenses.HasImoDiagnosis). On a database without
    /// a licence the server's licence load is refused and the user is licensed for neither, so neither is run here.
    /// </summary>
    [Collection("Start")]
    public class UserLicenceFlagJobTests
    {
        [Fact]
        public void DoseRangeAndImoProblemSearchAreNotLicensedWithoutALicence()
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

                // The checks the user's settings map into Licenses.HasFdbDosing and HasImoDiagnosis (the rest of those
                // settings needs SQL Server).
                Assert.False(user.HasLicense("DRGINT2"));
                Assert.False(user.HasLicense("CODES"));
            }
        }
    }
}
