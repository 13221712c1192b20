using System.IO;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using AppService.Core.Models.InteliChart;
using FrameworkBO.Server.InteliChart.Interfaces;
using Xunit;

namespace FrameworkBO.Tests.Part9
{
    /// <summary>
    /// Part 9's callbacks, resolved from the start's container: the portal calls back for the vendor id that only the
    /// licensed client's portal configuration stores (the portal's licence, asset 540074, stays in force). No licence
    /// is made here, so no vendor id is stored and a callback is refused, even with its task processor's schedule
    /// active, and nothing is queued.
    /// </summary>
    [Collection("Start")]
    public class PortalTaskAndPaymentTests
    {
        [Fact]
        public void CallbackIsRefusedWithoutTheVendorIdOfTheLicensedPortal()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                new JobScheduleFactory(context).CreateObject(SystemGuid.PremiumPatientPortalTaskProcessorJobScheduleUid);
                context.SaveChanges();

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var callbacks = scope.GetService<IIcCallbackEventRequestHandler<IcCallbackEventRequestDto>>();
                    var refused = callbacks.ReceivedAsync(new IcCallbackEventRequestDto("V-77"), "PollAppointmentStatusUpdates", true).Result;
                    Assert.True(refused.IsFailure);
                    Assert.Equal(400, refused.ErrorCode);
                }

                Assert.Empty(new ObjectContext().GetObjects<IcBackgroundTaskQueue>(new FetchSpecification<IcBackgroundTaskQueue>()));
            }
        }
    }
}
