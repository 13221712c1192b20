using System.IO;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.InteliChart;
using Neo.Core;
using AppService.Core.Models.InteliChart;
using FrameworkBO.Server.InteliChart.Interfaces;
using Xunit;

namespace FrameworkBO.Tests.Part9
{
    /// <summary>
    /// Part 9's callbacks, resolved from the start's container: a callback from the portal with the practice's vendor id
    /// queues a priority poll. The portal's jobs that would send it (and poll the portal's payments) run only behind the
    /// portal's licence gate (IcJobChecker), so no job runner is run here.
    /// </summary>
    [Collection("Start")]
    public class PortalTaskAndPaymentTests
    {
        [Fact]
        public void CallbackWithThePracticesVendorIdQueuesAPriorityPoll()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var vendorId = new ListProductParameterFactory(context).CreateObject();
                vendorId.ParameterName = "InteliChart_VendorID";
                vendorId.StringValue = "V-77";
                new JobScheduleFactory(context).CreateObject(SystemGuid.PremiumPatientPortalTaskProcessorJobScheduleUid);
                context.SaveChanges();

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var callbacks = scope.GetService<IIcCallbackEventRequestHandler<IcCallbackEventRequestDto>>();
                    Assert.True(callbacks.ReceivedAsync(new IcCallbackEventRequestDto("V-99"), "PollAppointmentStatusUpdates", true).Result.IsFailure);
                    Assert.True(callbacks.ReceivedAsync(new IcCallbackEventRequestDto("V-77"), "PollAppointmentStatusUpdates", true).Result.IsSuccess);
                }

                var task = Assert.Single(new ObjectContext().GetObjects<IcBackgroundTaskQueue>(new FetchSpecification<IcBackgroundTaskQueue>()));
                Assert.False(task.IsSent);
            }
        }
    }
}
