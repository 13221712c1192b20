/*
 * Three tests that each start the host, write rows, then call a service with a new ObjectContext
 * and check both the result and what remains in the store. They cover the appointment status
 * list's filtering, ordering and colour mapping, and saving two default SIGs for one user. They
 * also cover the macro service deleting a user-defined macro while refusing a system one.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.Appointments.SubTypes;
using AutoMapper;
using cyviRix.FrameworkBO.AppointmentQueue;
using cyviRix.FrameworkBO.FND.Macros;
using cyviRix.FrameworkBO.Mappers;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Mixed
{
    /// <summary>
    /// Services on data the tests make in the start's data store: the appointment queue's status
    /// list and deleting charting macros.
    /// </summary>
    [Collection("Start")]
    public class AppointmentStatusDefaultSigAndMacroTests
    {
        [Fact]
        public void AppointmentStatusListHasTheActiveStatusesByDisplayOrderThenNameMappedByTheStartsProfiles()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var factory = new ListAppointmentStatusFactory(context);
                // The unchecked casts are needed because these colour constants exceed
                // int.MaxValue. Old, with order 0, is inactive and dropped. Arrived (1) comes
                // first, and Booked and Checked In tie at 2 and are sorted by name.
                Guid checkedIn = AddStatus(factory, "Checked In", 2, false, unchecked((int)0xFF00FF00));
                Guid arrived = AddStatus(factory, "Arrived", 1, false, unchecked((int)0x80FF0000));
                AddStatus(factory, "Old", 0, true, 0);
                Guid booked = AddStatus(factory, "Booked", 2, false, 0);
                context.SaveChanges();

                // The mapper wraps the global Mapper.Instance, so the mapping comes from the
                // profiles configured when the host started.
                var service = new AppointmentStatusService(new AutoTypeMapper<ListAppointmentStatus, AppointmentStatusDto>(Mapper.Instance));
                var result = service.GetAll(new ObjectContext());

                Assert.True(result.IsSuccess);
                Assert.Equal(new[] { arrived, booked, checkedIn }, result.Result.Select(s => s.Id).ToArray());
                Assert.Equal(new[] { "Arrived", "Booked", "Checked In" }, result.Result.Select(s => s.Description).ToArray());
                // The stored integer becomes an rgba string. The assertions expect 0x80FF0000 to
                // map to rgba(255,0,0,0.5) and 0xFF00FF00 to map to rgba(0,255,0,1).
                Assert.Equal("rgba(255,0,0,0.5)", result.Result[0].Color);
                Assert.Equal("rgba(0,255,0,1)", result.Result[2].Color);
            }
        }

        [Fact]
        public void EachNewDefaultSigIsStoredUnderItsOwnKey()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var service = new cyviRix.FrameworkBO.FND.FndDefaultSIGService();
                Guid user = Guid.NewGuid();
                // Two saves for the same user, each with its own context.
                var daily = service.SaveDefaultSIG(new ObjectContext(), user, new AppService.Core.Models.FNC.Rx.DefaultSigDto { Name = "Once daily" });
                var twice = service.SaveDefaultSIG(new ObjectContext(), user, new AppService.Core.Models.FNC.Rx.DefaultSigDto { Name = "Twice daily" });

                // Each save gets its own non-empty uid, so the second save adds a row instead of
                // replacing the first for that user.
                Assert.NotEqual(Guid.Empty, daily.ProviderDefaultSIGUid);
                Assert.NotEqual(daily.ProviderDefaultSIGUid, twice.ProviderDefaultSIGUid);
                // The fetch has no filter, so this also checks that no other SIG rows are in the
                // store.
                Assert.Equal(new[] { "Once daily", "Twice daily" },
                    new ObjectContext().GetObjects<ProviderDefaultSIG>(new FetchSpecification<ProviderDefaultSIG>()).Select(s => s.Name).OrderBy(n => n).ToArray());
            }
        }

        [Fact]
        public void DeletingAMacroRemovesAUserDefinedOneAndRefusesASystemOne()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                ListMacro mine = context.CreateObject<ListMacro>();
                mine.Name = "My exam";
                mine.IsUserDefined = true;
                ListMacro system = context.CreateObject<ListMacro>();
                system.Name = "Normal exam";
                system.IsUserDefined = false;
                context.SaveChanges();

                // DeleteMacro works here with all three constructor arguments null.
                var service = new FndMacroService(null, null, null);
                var deleted = service.DeleteMacro(new ObjectContext(), mine.MacroUid);
                var refused = service.DeleteMacro(new ObjectContext(), system.MacroUid);

                // The result collects messages in Deleted and Errors lists, and each message names
                // the macro.
                Assert.Equal(new[] { "Macro My exam Deleted" }, deleted.Result.Deleted);
                Assert.Empty(deleted.Result.Errors);
                Assert.Equal(new[] { "System Macro Normal exam can not be Deleted" }, refused.Result.Errors);
                // A new context reads the store, so the check shows what was actually removed.
                var check = new ObjectContext();
                Assert.Null(check.GetObject<ListMacro>(mine.MacroUid));
                Assert.NotNull(check.GetObject<ListMacro>(system.MacroUid));
            }
        }

        /// <summary>
        /// Returns the new status's uid before anything is saved; the caller saves all statuses at
        /// once.
        /// </summary>
        static Guid AddStatus(ListAppointmentStatusFactory factory, string name, int displayOrder, bool inactive, int color)
        {
            ListAppointmentStatus status = factory.CreateObject();
            status.Name = name;
            status.DisplayOrder = displayOrder;
            status.Inactive = inactive;
            status.Color = color;
            return status.AppointmentStatusUid;
        }
    }
}
