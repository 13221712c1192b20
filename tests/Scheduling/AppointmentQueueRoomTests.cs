using System;
using System.IO;
using AppService.Core.Models.AppointmentQueue;
using cyviRix.FrameworkBO.Interfaces.AppointmentQueue;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Scheduling
{
    /// <summary>
    /// Moving a queued appointment to a room, through the service the start's container hands out: an unknown room is
    /// refused and leaves the appointment as it was; a known room is saved on the appointment, after which the queue's
    /// answer is re-read with the stored procedure GetAppointmentQueueDetails, which only SQL Server runs.
    /// </summary>
    [Collection("Start")]
    public class AppointmentQueueRoomTests
    {
        [Fact]
        public void KnownRoomIsSavedOnTheAppointmentAndAnUnknownOneIsRefused()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                Appointment appointment = new AppointmentFactory(context).CreateObject();
                appointment.StartDateTime = DateTime.Today.AddHours(9);
                ListRoom exam = new ListRoomFactory(context).CreateObject();
                exam.Name = "Exam 1";
                context.SaveChanges();
                var service = server.Container.GetInstance<IAppointmentQueueService>();

                // The current user is read only for the answer, after the re-read.
                var unknown = service.UpdateRoom(new ObjectContext(), new AppointmentRoomUpdateRequest { appointmentId = appointment.AppointmentUid.ToString(), roomId = Guid.NewGuid() }, null);
                Assert.Equal("Invalid RoomId.", unknown.GetFirstError());
                Assert.Equal(Guid.Empty, new ObjectContext().GetObject<Appointment>(appointment.AppointmentUid).RoomUid);

                var reread = Assert.Throws<NotSupportedException>(() => service.UpdateRoom(new ObjectContext(),
                    new AppointmentRoomUpdateRequest { appointmentId = appointment.AppointmentUid.ToString(), roomId = exam.ListRoomUid }, null));
                Assert.Contains("GetAppointmentQueueDetails", reread.Message);
                Assert.Equal(exam.ListRoomUid, new ObjectContext().GetObject<Appointment>(appointment.AppointmentUid).RoomUid);
            }
        }
    }
}
