using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppService.Core.Models.SystemStatus;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.SystemStatus;
using Neo.Core;
using Newtonsoft.Json;
using Xunit;

namespace FrameworkBO.Tests.ClientScreens
{
    /// <summary>
    /// The outage banner, resolved from the start's container: without a notification service address and
    /// nothing kept, the banner says the system is stable; a status kept in the last five minutes is served without
    /// asking the service, the most severe kind first as the current outage, its notices listed critical, restored,
    /// then caution.
    /// </summary>
    [Collection("Start")]
    public class OutageBannerTests
    {
        [Fact]
        public void BannerIsStableWithoutNoticesAndServesAFreshKeptStatusBySeverity()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var banner = scope.GetService<ISystemStatusService>();
                var stable = banner.GetOutagesAsync(new ObjectContext()).Result.Result;
                Assert.Equal(SystemStatusOutageType.NoNotifications, stable.CurrentOutage);
                Assert.Equal("System is Stable", Assert.Single(stable.Outages).Text);

                var context = new ObjectContext();
                var kept = new ListProductParameterFactory(context).CreateObject();
                kept.ParameterName = "SystemStatus.Outages";
                kept.StringValue = JsonConvert.SerializeObject(new SystemStatusOutageDetails
                {
                    Caution = new List<SystemStatusOutageDetail> { new SystemStatusOutageDetail { Text = "Faxes are delayed" } },
                    Critical = new List<SystemStatusOutageDetail> { new SystemStatusOutageDetail { Text = "e-Prescribing is down" } },
                    Restored = new List<SystemStatusOutageDetail> { new SystemStatusOutageDetail { Text = "Labs are back" } }
                });
                kept.DateTimeValue = DateTime.Now;
                context.SaveChanges();

                var outages = banner.GetOutagesAsync(new ObjectContext()).Result.Result;
                Assert.Equal(SystemStatusOutageType.ApplicationIsDown, outages.CurrentOutage);
                Assert.Equal(new[] { "applicationisdown:e-Prescribing is down", "applicationisavailable:Labs are back", "caution:Faxes are delayed" },
                    outages.Outages.Select(o => o.Outage + ":" + o.Text).ToArray());
            }
        }
    }
}
