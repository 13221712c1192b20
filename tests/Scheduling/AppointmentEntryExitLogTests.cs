/*
 * Logs a user entering and leaving an appointment through AppointmentUserHistoryService, giving
 * each call its own context. The exit is looked up by the entry row's uid and must return the
 * entry's appointment, user and entry time. The stored row must carry the exit time that was
 * returned. An exit for an unknown uid returns an object whose uids are empty.
 */
using System;
using System.IO;
using cyviRix.FrameworkBO.Appointments;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Scheduling
{
    /// <summary>
    /// The user entry/exit log of an appointment: entering writes a row, leaving stamps its exit and hands the
    /// entry back; an unknown entry saves nothing.
    /// </summary>
    [Collection("Start")]
    public class AppointmentEntryExitLogTests
    {
        [Fact]
        public void LeavingAnAppointmentStampsTheExitOnTheEntryRowAndAnUnknownEntryIsLeftAlone()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var service = new AppointmentUserHistoryService();
                Guid appointment = Guid.NewGuid(), user = Guid.NewGuid();

                var entry = service.LogUserEntry(new ObjectContext(), appointment, user);
                // The exit is found only by the entry row's uid, so a fresh context still reaches
                // the row that LogUserEntry saved.
                var exit = service.LogUserExit(new ObjectContext(), entry.RelAppointmentUserHistoryUid);
                var unknown = service.LogUserExit(new ObjectContext(), Guid.NewGuid());

                Assert.Equal(appointment, exit.AppointmentUid);
                Assert.Equal(user, exit.UserUid);
                // The entry time returned on exit must be the one recorded on entry, not a new
                // timestamp.
                Assert.Equal(entry.UserEntryDate, exit.UserEntryDate);
                RelAppointmentUserHistory row = new RelAppointmentUserHistoryFactory(new ObjectContext()).FindObject(entry.RelAppointmentUserHistoryUid);
                // Re-reading the row shows the exit time was saved, not just set on the returned
                // object.
                Assert.Equal(exit.UserExitDate, row.UserExitDate);
                // An unknown uid gives back a non-null result with empty uids, and no exception is
                // raised.
                Assert.Equal(Guid.Empty, unknown.RelAppointmentUserHistoryUid);
                Assert.Equal(Guid.Empty, unknown.AppointmentUid);
            }
        }
    }
}
