/*
 * Covers the portal's outbound priority tasks, inbound callbacks and payment polling against a
 * local portal. PortalSettings builds the unsaved context that every portal test starts from. Each
 * test adds its processor and data rows, saves them, sets the portal's reply with Enqueue where
 * one is needed, and then calls a job runner from a composition root initialised on the host's
 * database connection. Results are read through new ObjectContexts, so only what was written to
 * the store counts.
 */
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.InteliChart.ClientServices;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.InteliChart;
using Neo.Core;
using Newtonsoft.Json.Linq;
using Stubs.InteliChart;
using AppService.Core.Models.InteliChart;
using FrameworkBO.Server.InteliChart.Interfaces;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    /// <summary>
    /// The portal's callbacks, priority tasks and payments, resolved from the start's container in a job's scope,
    /// against the portal's stand-in: a queued priority task is sent by its request processor and marked sent; a
    /// callback from the portal with the practice's vendor id (configuration the licensed client stores, not a key)
    /// queues a priority poll; a payment the portal holds for an account is posted as a deposit to that account's
    /// responsible party. The jobs begin behind the portal's job gate (IcJobChecker: licence asset 540074, which stays
    /// in force; no licence is made): their runner's Run, in a job's scope, as the job host calls it once it passed.
    /// </summary>
    [Collection("Start")]
    public class PortalTaskAndPaymentTests
    {
        /// <summary>
        /// Returns a new, unsaved context holding two product parameters that point the services at
        /// the given portal: its base URL and its authentication address. Callers add their own
        /// rows and call SaveChanges themselves, and nothing is stored until they do.
        /// </summary>
        internal static ObjectContext PortalSettings(InteliChartPortal portal)
        {
            var context = new ObjectContext();
            var parameters = new ListProductParameterFactory(context);
            // Tuple deconstruction walks the two name/value pairs, and each pair gets its own new
            // parameter row in the same context.
            foreach (var (name, value) in new[] { ("InteliChart_BaseURL", portal.BaseUrl), ("InteliChart_AuthTokenAddress", portal.AuthenticationAddress) })
            {
                var parameter = parameters.CreateObject();
                parameter.ParameterName = name;
                parameter.StringValue = value;
            }
            return context;
        }

        /// <summary>
        /// A queued task whose name matches a request processor is sent to that processor's path
        /// with its payload unchanged. Its queue row is then stored as sent and successful.
        /// </summary>
        [Fact]
        public void QueuedPriorityTaskIsSentByItsRequestProcessorAndMarkedSent()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var portal = new InteliChartPortal())
            {
                var context = PortalSettings(portal);
                var processor = context.CreateObject<ListIcRequestProcessor>();
                processor.SendablePayload = processor.MessageName = "MarkFormReviewed";
                processor.WebApiDirectory = "api/forms/reviewed";
                context.SaveChanges();

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    // The task is queued under the processor's name together with its JSON
                    // payload, using the context that was saved just above.
                    scope.GetService<IIcBackgroundTaskQueueService>().Enqueue(context, "MarkFormReviewed",
                        "{\"FormSubmissionId\":{\"EncryptedValue\":\"F-7781\"},\"IsReviewed\":true}", true);
                    // The runner is called directly, and the portal's receipts are checked only
                    // after the scope has been disposed.
                    scope.GetService<IPremiumPatientPortalPriorityTaskJobRunner>().Run(true);
                }

                var sent = JObject.Parse(Assert.Single(portal.ReceivedAt(processor.WebApiDirectory)).Body);
                Assert.Equal("F-7781", (string)sent["FormSubmissionId"]["EncryptedValue"]);
                // A new context reads the stored queue, which must hold exactly one row: the task
                // queued above.
                var task = Assert.Single(new ObjectContext().GetObjects<IcBackgroundTaskQueue>(new FetchSpecification<IcBackgroundTaskQueue>()));
                Assert.True(task.IsSent);
                // The task's Error text is used as the assertion message, so a failed send shows
                // its reason.
                Assert.True(task.IsSuccessful, task.Error);
            }
        }

        /// <summary>
        /// A callback carrying the stored vendor id V-77 is accepted and queues a priority poll,
        /// while one carrying any other id fails. Running the priority runner then sends the poll
        /// once and applies the reply, which moves the appointment from the booked status to the
        /// arrived status.
        /// </summary>
        [Fact]
        public void CallbackWithThePracticesVendorIdQueuesAPriorityPollThatAppliesThePortalsUpdate()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var portal = new InteliChartPortal())
            {
                var context = PortalSettings(portal);
                var vendorId = new ListProductParameterFactory(context).CreateObject();
                vendorId.ParameterName = "InteliChart_VendorID";
                vendorId.StringValue = "V-77";
                new JobScheduleFactory(context).CreateObject(SystemGuid.PremiumPatientPortalTaskProcessorJobScheduleUid);
                var processor = context.CreateObject<ListIcPollingProcessor>();
                processor.SendablePayload = processor.MessageName = "PollAppointmentStatusUpdates";
                processor.WebApiDirectory = "api/appointment/status-updates";
                // Two status rows are created: the appointment starts as booked, and the polled
                // reply names arrived as its new status.
                var booked = new ListAppointmentStatusFactory(context).CreateObject();
                var arrived = new ListAppointmentStatusFactory(context).CreateObject();
                var appointment = new AppointmentFactory(context).CreateObject();
                appointment.AppointmentStatusUid = booked.AppointmentStatusUid;
                context.SaveChanges();
                // The reply lists one update, keyed by the appointment's uid as
                // VendorAppointmentId and pointing to the arrived status uid as
                // VendorAppointmentStatusId.
                portal.Enqueue(processor.WebApiDirectory, "{\"Success\":true,\"AppointmentStatus\":[{\"VendorAppointmentId\":\"" + appointment.AppointmentUid +
                    "\",\"VendorAppointmentStatusId\":\"" + arrived.AppointmentStatusUid + "\",\"OccurredOn\":\"2024-05-10T09:30:00\"}]}");

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var callbacks = scope.GetService<IIcCallbackEventRequestHandler<IcCallbackEventRequestDto>>();
                    // V-99 does not match the stored V-77, so this callback fails. Reading .Result
                    // blocks until the async call finishes.
                    Assert.True(callbacks.ReceivedAsync(new IcCallbackEventRequestDto("V-99"), processor.SendablePayload, true).Result.IsFailure);
                    Assert.True(callbacks.ReceivedAsync(new IcCallbackEventRequestDto("V-77"), processor.SendablePayload, true).Result.IsSuccess);
                    scope.GetService<IPremiumPatientPortalPriorityTaskJobRunner>().Run(true);
                }

                // Exactly one poll was sent: the refused callback queued nothing and the accepted
                // one queued a single task, as the single queue row below also shows.
                Assert.Single(portal.ReceivedAt(processor.WebApiDirectory));
                var check = new ObjectContext();
                // Read through a new context, the appointment now holds the arrived status taken
                // from the reply.
                Assert.Equal(arrived.AppointmentStatusUid, new AppointmentFactory(check).FindObject(appointment.AppointmentUid).AppointmentStatusUid);
                Assert.True(Assert.Single(check.GetObjects<IcBackgroundTaskQueue>(new FetchSpecification<IcBackgroundTaskQueue>())).IsSent);
            }
        }

        /// <summary>
        /// One payment for account A-1001 becomes one deposit, found by its transaction id stored
        /// as ReferenceNumber. The deposit belongs to the responsible party whose ExternalID is
        /// A-1001 and carries the amount, the Visa payment type and the oldest-first macro.
        /// </summary>
        [Fact]
        public void PaymentPolledFromThePortalIsPostedAsADepositForTheAccount()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var portal = new InteliChartPortal())
            {
                var context = PortalSettings(portal);
                var processor = context.CreateObject<ListIcPollingProcessor>();
                processor.SendablePayload = processor.MessageName = "PollPatientPayments";
                processor.WebApiDirectory = "api/billpay/payments";
                var user = new UserPRMFactory(context).CreateObject();
                user.Login = "biller";
                // The practice settings name the new user as the default AR batch owner.
                new PracticeSettingsFactory(context).CreateObject().DefaultSystemARBatchOwnerUid = user.PersonUid;
                var party = new AccountResponsiblePartyFactory(context).CreateObject();
                // The payment's AccountNumber is matched against this ExternalID.
                party.ExternalID = "A-1001";
                context.SaveChanges();
                portal.Enqueue(processor.WebApiDirectory, "{\"Success\":true,\"Payments\":[{\"AccountNumber\":\"A-1001\",\"Amount\":25.50," +
                    "\"DateTime\":\"2024-05-10T09:30:00\",\"Method\":\"Visa\",\"TransactionId\":\"TX-553\"}]}");

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    // Payments are polled by the inbound runner, not the priority runner.
                    scope.GetService<IPremiumPatientPortalInboundJobRunner>().Run();
                }

                var deposit = Assert.Single(new DepositFactory(new ObjectContext()).Find("ReferenceNumber = {0}", "TX-553"));
                Assert.Equal(party.AccountResponsiblePartyUid, deposit.ResponsiblePartyUid);
                // The JSON amount of 25.50 is stored as the decimal 25.50m.
                Assert.Equal(25.50m, deposit.Amount);
                Assert.Equal(SystemGuid.PaymentTypeVisa, deposit.PaymentTypeUid);
                Assert.Equal(SystemGuid.ListDepositMacro_RPOldestFirst, deposit.DepositMacroUid);
            }
        }
    }
}
