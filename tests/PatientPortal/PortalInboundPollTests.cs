using System;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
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
                var context = PortalTaskAndPaymentTests.PortalSettings(portal);
                var processor = context.CreateObject<ListIcPollingProcessor>();
                processor.SendablePayload = processor.MessageName = "PollAppointmentStatusUpdates";
                processor.WebApiDirectory = "api/appointment/status-updates";
                var booked = new ListAppointmentStatusFactory(context).CreateObject();
                booked.Name = "Booked";
                var arrived = new ListAppointmentStatusFactory(context).CreateObject();
                arrived.Name = "Arrived";
                var appointment = new AppointmentFactory(context).CreateObject();
                appointment.AppointmentStatusUid = booked.AppointmentStatusUid;
                context.SaveChanges();
                portal.Enqueue(processor.WebApiDirectory, "{\"Success\":true,\"AppointmentStatus\":[{\"VendorAppointmentId\":\"" + appointment.AppointmentUid +
                    "\",\"VendorAppointmentStatusId\":\"" + arrived.AppointmentStatusUid + "\",\"OccurredOn\":\"2024-05-10T09:30:00\"}]}");

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    scope.GetService<IPremiumPatientPortalInboundJobRunner>().Run();
                }

                Assert.Single(portal.ReceivedAt(processor.WebApiDirectory));
                Assert.Equal(arrived.AppointmentStatusUid, new AppointmentFactory(new ObjectContext()).FindObject(appointment.AppointmentUid).AppointmentStatusUid);
            }
        }

        [Fact]
        public void RefillRequestForAMedicationWithoutSigIsAFailureResultNotACrash()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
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
                    Assert.True(result.IsFailure);
                }
            }
        }
    }
}
