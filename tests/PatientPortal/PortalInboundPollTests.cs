/*
 * Drives parts of the portal's inbound side against a running server and its database. The inbound
 * job runner applies a queued appointment status update. The Rx service turns a refill request for
 * an incomplete medication into a failure result. The two appointment-request pollers keep a
 * failed request's pending changes out of the next save. Each test builds its rows in one
 * ObjectContext and saves them, then resolves services from a fresh AppServerCompositionRoot
 * initialized on the server's connection. Outcomes are read back through new contexts, so only
 * saved data is seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using FrameworkBO.Server.InteliChart.PatientInteraction.Appointments;
using FrameworkBO.Server.InteliChart.PayloadsPolling;
using FrameworkBO.Server.Interfaces.InteliChart;
using Neo.Core;
using Stubs.InteliChart;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    /// <summary>
    /// The portal's inbound poll, resolved from the start's container in a job's scope over its database: an appointment status change the portal (its
    /// stand-in) holds for the practice is read and applied to the appointment in the store.
    /// It begins behind the portal's job gate (IcJobChecker: licence asset 540074, which stays in force; no licence is
    /// made): the runner's Run, in a job's scope, as the job host calls it once the gate has passed.
    /// </summary>
    [Collection("Start")]
    public class PortalInboundPollTests
    {
        [Fact]
        public void AppointmentStatusReplyQueuedAtThePortalIsAppliedToTheAppointment()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var portal = new InteliChartPortal())
            {
                // PortalSettings from PortalTaskAndPaymentTests supplies the ObjectContext this
                // arrangement is built in, prepared with the portal object passed to it. The rows
                // below are added to that context and saved together.
                var context = PortalTaskAndPaymentTests.PortalSettings(portal);
                var processor = context.CreateObject<ListIcPollingProcessor>();
                // SendablePayload and MessageName both get the poll's name. WebApiDirectory is the
                // path at which the reply is queued and at which the portal's received requests
                // are counted.
                processor.SendablePayload = processor.MessageName = "PollAppointmentStatusUpdates";
                processor.WebApiDirectory = "api/appointment/status-updates";
                var booked = new ListAppointmentStatusFactory(context).CreateObject();
                booked.Name = "Booked";
                var arrived = new ListAppointmentStatusFactory(context).CreateObject();
                arrived.Name = "Arrived";
                var appointment = new AppointmentFactory(context).CreateObject();
                appointment.AppointmentStatusUid = booked.AppointmentStatusUid;
                context.SaveChanges();
                // The queued reply pairs this appointment's uid with the Arrived status uid. The
                // run therefore has to move the stored status from Booked to Arrived for the final
                // assertion to pass.
                portal.Enqueue(processor.WebApiDirectory, "{\"Success\":true,\"AppointmentStatus\":[{\"VendorAppointmentId\":\"" + appointment.AppointmentUid +
                    "\",\"VendorAppointmentStatusId\":\"" + arrived.AppointmentStatusUid + "\",\"OccurredOn\":\"2024-05-10T09:30:00\"}]}");

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    // Run is called once in this scope, and the portal is expected to receive
                    // exactly one request at the poll's path.
                    scope.GetService<IPremiumPatientPortalInboundJobRunner>().Run();
                }

                Assert.Single(portal.ReceivedAt(processor.WebApiDirectory));
                // A new ObjectContext reads the saved row, not the object still held in the
                // arrangement context.
                Assert.Equal(arrived.AppointmentStatusUid, new AppointmentFactory(new ObjectContext()).FindObject(appointment.AppointmentUid).AppointmentStatusUid);
            }
        }

        [Fact]
        public void RefillRequestForAMedicationWithoutSigIsAFailureResultNotACrash()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // The medication is created with nothing but its uid, so it has no sig, and the
                // refill request names a random person uid.
                var medication = new RelPatientMedicationFactory(context).CreateObject(Guid.NewGuid());
                context.SaveChanges();

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var result = scope.GetService<IInteliChartRxService>().CreateRxRefillMessage(new MedRefillDto
                    {
                        VendorMedicationId = medication.RelPatientMedicationUid.ToString(),
                        VendorPersonId = Guid.NewGuid().ToString()
                    });
                    // The test expects a failure result; an exception thrown here would fail the
                    // test instead.
                    Assert.True(result.IsFailure);
                }
            }
        }

        // In both appointment-request pollers a request that fails leaves nothing for the next request's save to write.
        [Fact]
        public void AnAppointmentRequestThatFailsIsNotSavedWithTheNextOne()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                // One object serves as converter, secure message service and generic update for
                // both pollers. All four requests therefore add to the same Added list, in call
                // order.
                var messages = new MessageThatAddsAPerson();
                var poller = new PollAppointmentRequests(null, messages, messages, scope.GetService<IInteliChartLogger>());
                var generic = new PollGenericAppointmentRequests(null, scope.GetService<IInteliChartLogger>(), messages, null);
                var context = new ObjectContext();
                var payload = new PayloadContext("Polling", "PollAppointmentRequests");
                // All four calls share one context, so the person added by a failed request would
                // still be pending when the next request saves. The final assertion rules that
                // out.
                poller.ProcessUpdate(context, payload, new AppointmentRequestDto { Details = "fail" });
                poller.ProcessUpdate(context, payload, new AppointmentRequestDto { Details = "ok" });
                generic.ProcessUpdate(context, payload, new IcMessageDto { Body = "fail" });
                generic.ProcessUpdate(context, payload, new IcMessageDto { Body = "ok" });

                var saved = new PersonFactory(new ObjectContext());
                // The expected pattern is that the person added for each "fail" request is absent
                // from the store and the one for each "ok" request is present. For example,
                // Added[0] comes from the first "fail" and must give false.
                Assert.Equal(new[] { false, true, false, true }, messages.Added.ConvertAll(uid => saved.FindObject(uid) != null));
            }
        }

        /// <summary>Adds a person for each message and fails the ones whose body is "fail".</summary>
        private class MessageThatAddsAPerson : IIcAppointmentRequestToMessageConverter, IIcSecureMessageService, IGenericAppointmentRequestsUpdate
        {
            public readonly List<Guid> Added = new List<Guid>();

            public IcMessageDto Convert(ObjectContext objectContext, PayloadContext payloadContext, AppointmentRequestDto appointmentRequest)
            {
                return new IcMessageDto { Body = appointmentRequest.Details };
            }

            public IcCreatePortalMessageResult CreateDralanoMessage(ObjectContext oc, IcMessageDto inputMessage, Guid messageSubType, PayloadContext payloadContext)
            {
                // A person is created in the caller's context before success is decided, so even a
                // failing message leaves a pending row behind it.
                Added.Add(new PersonFactory(oc).CreateObject().PersonUid);
                return new IcCreatePortalMessageResult { Success = inputMessage.Body != "fail" };
            }

            public CommandResult Update(ObjectContext objectContext, PayloadContext payloadContext, IcMessageDto updateDto)
            {
                // The generic poller's update goes through the same person-adding call, and its
                // Success flag becomes a CommandResult.
                return CreateDralanoMessage(objectContext, updateDto, Guid.Empty, payloadContext).Success ? CommandResult.Success() : CommandResult.Failure("failed");
            }
        }
    }
}
